/*
 * Loads the tour package JSON, parses it twice into live lists and reader lists, and links them
 * into one object graph. init_customizes_with_bundle copies package metadata into Core, picks the
 * API base by mode and assigns the lists. It then runs post_files and post_initialize, in that
 * order. post_initialize fills each live object from its reader twin by _id, builds template
 * brandings, drops medias without a file, attaches renditions and re-points media references at
 * the surviving medias, then sets initialized and notifies Core. Level tables are loaded
 * separately by init, and the download helpers merge per-object CacheFileRequests into one request
 * with callbacks.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Lazily created singleton holding the tour package: the Elsator* lists are the live objects, and
/// the *Reader lists are a second parse of the same JSON used only to fill them by _id.
/// </summary>
public class DataManager
{
    /// <summary>
    /// Set to true only as the last step of post_initialize, just before Core is notified.
    /// </summary>
    public bool initialized = false;
    public bool ready_to_initialize = false;
    public bool initialize_started = false;

    public List<ElsatorMedia> medias;
    public List<ElsatorHotspot> hotspots;
    public List<ElsatorLink> links;
    public List<ElsatorAction> actions;
    public List<ElsatorInput> inputs;
    public List<ElsatorBranding> brandings;
    public List<ElsatorFolder> folders;
    public List<ElsatorFile> files;
    public List<ElsatorEffect> effects;
    public List<ElsatorQuestion> questions;
    public List<ElsatorMediaReader> _medias;
    public List<ElsatorHotspotReader> _hotspots;
    public List<ElsatorLinkReader> _links;
    public List<ElsatorActionReader> _actions;
    public List<ElsatorInputReader> _inputs;
    public List<ElsatorBrandingReader> _brandings;
    public List<ElsatorFolderReader> _folders;
    public List<ElsatorEffectReader> _effects;
    public List<ElsatorQuestionReader> _questions;
    public List<ElsatorFontLevel> font_levels;
    public List<ElsatorAwsLevel> aws_levels;
    public List<ElsatorSettingLevel> setting_levels;
    public List<ElsatorPlatformLevel> platform_levels;
    public List<ElsatorCategoryLevel> category_levels;
    public List<ElsatorDialogLevel> dialog_levels;
    public List<ElsatorColorLevel> color_levels;
    public List<ElsatorIncidentLevel> incident_levels;
    public List<ElsatorSceneLevel> scene_levels;
    public List<ElsatorLinkLevel> link_levels;
    public List<ElsatorErrorLevel> error_levels;
    public List<ElsatorLocationLevel> location_levels;
    public List<ElsatorSidebarLevel> sidebar_levels;
    public List<ElsatorFontSizeLevel> font_size_levels;
    public List<ElsatorGradeLevel> grade_levels;
    public List<ElsatorTutorialLevel> tutorial_levels;
    public List<ElsatorBrandingLevel> branding_levels;
    public List<ElsatorResourceLevel> resource_levels;
    public List<ElsatorAddonLevel> addon_levels;
    public List<ElsatorStoreLevel> store_levels;
    public List<ElsatorTemplateLevel> template_levels;
    public List<ElsatorFeatureLevel> feature_levels;
    /// <summary>
    /// Holds the template brandings kept by add_template_branding: home-id ones first, then
    /// additional-id ones, each group sorted by order. It is cleared at the start of
    /// post_initialize_brandings, so a repeated run does not duplicate entries.
    /// </summary>
    public List<ElsatorBranding> before_brandings = new List<ElsatorBranding>();

    /// <summary>
    /// Private, so instances come only from get_instance.
    /// </summary>
    private DataManager()
    {
    }

    public void init_customizes()
    {
        Debug.Log("init_customizes");
        // Reads the bundle shipped as a TextAsset under Resources; all parsing and linking happen
        // in init_customizes_with_bundle.
        TextAsset asset = Resources.Load("Levels/bundle") as TextAsset;
        init_customizes_with_bundle(asset.text);
    }

    public void init_customizes_with_bundle(string json_string)
    {
        Debug.Log("init_customizes_with_bundle ");
        // The same JSON is parsed twice, into ElsatorBundle and ElsatorBundleReader. The reader
        // copy is what fill() uses to resolve references in post_initialize.
        ElsatorBundle bundle = simple_json.JsonFill.create<ElsatorBundle>(json_string);

        ElsatorBundleReader bundle_reader = simple_json.JsonFill.create<ElsatorBundleReader>(json_string);
        // Package metadata is pushed into Core before the lists are assigned, so Core already
        // holds these ids and hashes when post_initialize ends with
        // post_init_data_manager_customizes.
        Core.get_instance().user_grade = bundle.user_grade;
        Core.get_instance().app_id = bundle.app_id;
        Core.get_instance().user_id = bundle.user;
        Core.get_instance().project_id = bundle.project;
        Core.get_instance().package_hash = bundle.package_hash;
        Core.get_instance().project_hash = bundle.project_hash;
        Core.get_instance().no_watermark = bundle.no_watermark;
        // Any mode other than the three cases below keeps this default, which is the same base as
        // Production.
        string api_url = "https://console.vrplayer.example/";
        switch (bundle.mode)
        {
            case "Production":
                api_url = "https://console.vrplayer.example/";
                break;
            case "Development":
                api_url = "https://dev-console.vrplayer.example/";
                break;
            case "Local":
                api_url = "http://localhost:1337/";
                break;
        }
        // The API base is set before post_files and post_initialize run.
        Core.get_instance().init_api(api_url);
        Debug.Log("medias:" + bundle.data.medias.Count);
        // Each live list and its reader list come from separate parses of the same text, so
        // entries with equal _id are distinct objects. Files get no reader list and are never
        // filled.
        _medias = bundle_reader.data.medias;
        medias = bundle.data.medias;
        Debug.Log("hotspots:" + bundle.data.hotspots.Count);
        _hotspots = bundle_reader.data.hotspots;
        hotspots = bundle.data.hotspots;
        Debug.Log("links:" + bundle.data.links.Count);
        _links = bundle_reader.data.links;
        links = bundle.data.links;
        Debug.Log("actions:" + bundle.data.actions.Count);
        _actions = bundle_reader.data.actions;
        actions = bundle.data.actions;
        Debug.Log("inputs:" + bundle.data.inputs.Count);
        _inputs = bundle_reader.data.inputs;
        inputs = bundle.data.inputs;
        Debug.Log("brandings:" + bundle.data.brandings.Count);
        _brandings = bundle_reader.data.brandings;
        brandings = bundle.data.brandings;
        Debug.Log("folders:" + bundle.data.folders.Count);
        _folders = bundle_reader.data.folders;
        folders = bundle.data.folders;
        Debug.Log("effects:" + bundle.data.effects.Count);
        _effects = bundle_reader.data.effects;
        effects = bundle.data.effects;
        Debug.Log("questions:" + bundle.data.questions.Count);
        _questions = bundle_reader.data.questions;
        questions = bundle.data.questions;
        Debug.Log("files:" + bundle.data.files.Count);
        files = bundle.data.files;
        // post_files works on the raw file list before post_initialize links renditions, and acts
        // only for a dynamic app that is not offline.
        post_files();
        post_initialize();
    }

    /// <summary>
    /// Order matters here. Every list is filled first so references carry _id values, and brandings
    /// are built next. Medias are then filtered and sorted, and only after that are the media
    /// references on hotspots, links, actions, inputs and questions replaced with the surviving
    /// live medias.
    /// </summary>
    void post_initialize()
    {
        Debug.Log("post_initialize ");

        Debug.Log("fill media ");
        foreach (ElsatorMedia instance in medias)
        {
            // Finds the reader entry with the same _id and lets it fill the live object. A live
            // object with no matching reader entry gets null here, and the fill call then throws.
            _medias.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill quetions ");
        foreach (ElsatorQuestion instance in questions)
        {
            _questions.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill effect ");
        foreach (ElsatorEffect instance in effects)
        {
            _effects.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill links ");
        foreach (ElsatorLink instance in links)
        {
            _links.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill hotspot ");
        foreach (ElsatorHotspot instance in hotspots)
        {
            _hotspots.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill actions ");
        foreach (ElsatorAction instance in actions)
        {
            _actions.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill inputs ");
        foreach (ElsatorInput instance in inputs)
        {
            _inputs.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill brandings ");
        foreach (ElsatorBranding instance in brandings)
        {
            _brandings.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }

        Debug.Log("fill folders ");
        foreach (ElsatorFolder instance in folders)
        {
            _folders.FirstOrDefault(m => m._id == instance._id).fill(instance);
        }
        // Brandings are built before the media filter; add_template_branding creates its own
        // template media, which never enters the medias list.
        post_initialize_brandings();

        Debug.Log("media validate and re-order");
        List<ElsatorMedia> medias_with_file = new List<ElsatorMedia>();
        // Keeps only medias that have a file, in ascending order. For example, orders 3, 1, 2
        // where order 2 has no file leave [1, 3]. The list is cleared and refilled rather than
        // replaced, so other holders of the same list object see the result.
        foreach (ElsatorMedia media in medias.OrderBy(m => m.order))
        {
            if (media.file != null)
            {
                medias_with_file.Add(media);
            }
        }
        medias.Clear();
        foreach (ElsatorMedia media in medias_with_file)
        {
            medias.Add(media);
        }
        foreach (ElsatorMedia media in medias)
        {
            // The filter above left only medias with a file, so media.file is not null here. A
            // file becomes a rendition when its parent is this media's file and its rendition_id
            // contains the media's panoramic value; it then takes the parent file's streaming and
            // download flags.
            foreach (ElsatorFile file in files.Where(f => f.parent == media.file._id && f.rendition_id.Contains(media.panoramic)))
            {
                file.streaming = media.file.streaming;
                file.download = media.file.download;
                media.renditions.Add(file);
            }
            Debug.Log("media.renditions.Count: " + media.renditions.Count);
        }
        Debug.Log("hotspot ");
        foreach (ElsatorHotspot hotspot in hotspots)
        {
            if (hotspot.media != null)
            {
                // Re-points to the live media with the same _id. If that media was dropped for
                // having no file, the reference becomes null.
                hotspot.media = medias.FirstOrDefault(m => m._id == hotspot.media._id);
            }
        }
        // Links are resolved after hotspots and before actions.
        post_initialize_links();
        Debug.Log("action ");
        foreach (ElsatorAction action in actions)
        {
            if (action.media != null)
            {
                action.media = medias.FirstOrDefault(m => m._id == action.media._id);
            }
        }
        Debug.Log("input ");
        foreach (ElsatorInput input in inputs)
        {
            if (input != null)
            {
                if (input.media != null)
                {
                    input.media = medias.FirstOrDefault(m => m._id == input.media._id);
                    // A named destination is resolved the same way; otherwise it falls back to
                    // input.media.get_next(). The else-if checks media again because the lookup
                    // above can set it to null.
                    if (input.destination != null)
                    {
                        input.destination = medias.FirstOrDefault(m => m._id == input.destination._id);
                    }
                    else if (input.media != null)
                    {
                        input.destination = input.media.get_next();
                    }
                }
            }
        }

        Debug.Log("question ");
        foreach (ElsatorQuestion question in questions)
        {
            if (question.media != null)
            {
                Debug.Log("question " + question.media._id);
                question.media = medias.FirstOrDefault(m => m._id == question.media._id);
            }
        }
        // Everything above must have run before this flag is set, so a true value means all
        // references are resolved.
        initialized = true;
        Debug.Log("post_initialize completed");
        // Core is notified only after initialized is true.
        Core.get_instance().post_init_data_manager_customizes();
        Debug.Log("post_core_update completed");
    }

    /// <summary>
    /// Resolves link media and destination exactly as inputs are resolved. It then appends one home
    /// link per surviving media after its own loop, so the added links are never remapped.
    /// </summary>
    void post_initialize_links()
    {
        Debug.Log("link ");
        foreach (ElsatorLink link in links)
        {
            if (link != null)
            {
                if (link.media != null)
                {
                    Debug.Log("link " + link.media._id);
                    link.media = medias.FirstOrDefault(m => m._id == link.media._id);
                    if (link.destination != null)
                    {
                        link.destination = medias.FirstOrDefault(m => m._id == link.destination._id);
                    }
                    else if (link.media != null)
                    {
                        link.destination = link.media.get_next();
                    }

                }
            }
        }
        // Home links are added unless the enable_home_button branding reads false, with true
        // passed in as the fallback.
        if (ElsatorBranding.get_bool(ElsatorBranding.enable_home_button, true))
        {
            foreach (ElsatorMedia media in medias)
            {
                links.Add(ElsatorLink.add_home(media));
            }
        }
    }

    /// <summary>
    /// Decides whether a template branding is kept. With skip-home enabled, only templates whose
    /// level is app_3d are kept, and each gets a synthetic media with _id template_media; the
    /// others are dropped. Without skip-home, brandings with level id 15 are dropped and the rest
    /// are kept.
    /// </summary>
    void add_template_branding(ElsatorBranding branding)
    {
        ElsatorTemplateLevel template_level = branding.template_level();
        bool add_branding = true;
        if (Core.get_instance().skip_home_enabled())
        {
            if (template_level.app_3d)
            {
                Debug.Log("add_template_branding: " + template_level.label);
                ElsatorMedia media = new ElsatorMedia();
                media.template_branding = branding;
                media.template_level = template_level;
                media._id = "template_media";
                // The media's file comes from the level's branding tagged template_media_360. If
                // no such branding is found, the media keeps no file.
                ElsatorBranding media_360 = template_level.get_branding_by_tag("template_media_360");
                if (media_360 != null)
                {
                    media.file = media_360.file;
                    media.element = media_360.file.element;
                }
                branding.template_media = media;
            }
            else {
                add_branding = false;
            }
        }
        else if (branding.branding_level_id == 15)
        {
            add_branding = false;

        }
        if (add_branding)
        {
            before_brandings.Add(branding);
            Debug.Log("branding: " + branding.template_level_id + " order=>" + branding.order);
            // Children are rebuilt on each call from the brandings whose parent equals this _id,
            // skipping level 62, in brandings-list order. The String.Empty check stops brandings
            // with an empty parent from matching a branding whose _id is also empty.
            branding.children = new List<ElsatorBranding>();
            foreach (ElsatorBranding childBranding in brandings.Where(cb => cb.parent != String.Empty && cb.parent == branding._id))
            {
                if (childBranding.branding_level_id != 62)
                {
                    branding.children.Add(childBranding);
                    Debug.Log("  - " + branding.children.Count + " : " + childBranding.contents_path);
                }
            }
        }
    }

    /// <summary>
    /// Runs after the fill loops, so brandings already carry their filled fields when templates and
    /// children are gathered.
    /// </summary>
    void post_initialize_brandings()
    {
        Debug.Log("branding ");
        before_brandings.Clear();
        int template_branding_id_home = 15;
        int template_branding_id_additional = 50;
        // Home-id templates are processed before additional-id ones, each group sorted by order
        // and excluding removed brandings. This fixes the order of before_brandings.
        foreach (ElsatorBranding branding in brandings.Where(b => (b.branding_level_id == template_branding_id_home && !b.removed)).OrderBy(bb => bb.order))
        {
            add_template_branding(branding);
        }
        foreach (ElsatorBranding branding in brandings.Where(b => (b.branding_level_id == template_branding_id_additional && !b.removed)).OrderBy(bb => bb.order))
        {
            add_template_branding(branding);
        }
        

        Debug.Log("before branding " + before_brandings.Count);
        // Core display settings are read from brandings after templates are built, with the second
        // argument passed as the fallback.
        Core.get_instance().display_circle_by_default = ElsatorBranding.get_bool(106, true);
        Core.get_instance().display_circle_center = ElsatorBranding.get_bool(107, false);   
        Core.get_instance().stereo_distance = ElsatorBranding.get_float(176, 0);
       
        // Adds placeholder brandings for these four level ids when they are absent; this happens
        // after the Core settings above are read.
        add_default_branding_if_missing(122);
        add_default_branding_if_missing(123);
        add_default_branding_if_missing(124);
        add_default_branding_if_missing(125);
    }

    /// <summary>
    /// When no branding exists for the level id, appends one whose file is a non-streamed image
    /// whose hash is that level's tag. The level must be found, or reading its tag throws. The
    /// branding goes to the singleton's list, which is this instance.
    /// </summary>
    void add_default_branding_if_missing(int branding_level_id)
    {
        if (ElsatorBranding.get(branding_level_id) == null)
        {
            ElsatorBrandingLevel branding_level = ElsatorBrandingLevel.get(branding_level_id);
            // create file 
            ElsatorFile file = new ElsatorFile();
            file.hash = branding_level.tag;
            file.streaming = false;
            // element
            file.element = "image";
            // create branding
            ElsatorBranding branding = new ElsatorBranding();
            branding.branding_level_id = branding_level_id;
            branding.file = file;
            DataManager.get_instance().brandings.Add(branding);
        }
    }


    /// <summary>
    /// Preloads the file of the first media in list order. After post_initialize, that is the
    /// lowest-order media that has a file.
    /// </summary>
    void post_preload_files()
    {
        // preload first media
        ElsatorMedia first = medias.FirstOrDefault();
        if (first != null)
        {
            first.file.preload();
        }
    }

    /// <summary>
    /// Returns false on GearVR or when the career network is already allowed. Otherwise it asks
    /// download_required whether any folder or branding needs downloading.
    /// </summary>
    public bool dialog_required()
    {
        if (Core.get_instance().is_gearvr())
        {
            return false;
        }
        if (Core.get_instance().cache_file_manager.allow_career_network)
        {
            return false;
        }
        return this.download_required().required;
    }

    /// <summary>
    /// Merges each folder's and each branding's request, without force, into one request. Both next
    /// and cancel fire the on_home event, whichever the user picks.
    /// </summary>
    public CacheFileRequest download_required()
    {
        CacheFileRequest request = new CacheFileRequest();
        foreach (ElsatorFolder folder in this.folders)
        {
            request.merge(folder.download_required(false));
        }
        foreach (ElsatorBranding branding in this.brandings)
        {
            request.merge(branding.download_required(false));
        }
        request.next_callback = () =>
        {
            EventManager.get_instance().execute("on_home",null);
        };
        request.cancel_callback = () =>
        {
            EventManager.get_instance().execute("on_home",null);
        };
        return request;
    }


    /// <summary>
    /// Overwrites the delivery flags on each media's own file. Renditions copied these flags during
    /// post_initialize and are not updated here.
    /// </summary>
    public void change_all_media_delivery(bool streaming, bool download)
    {
        foreach (ElsatorMedia media in this.medias)
        {
            if (media.file != null)
            {
                media.file.streaming = streaming;
                media.file.download = download;
            }
        }
    }

    /// <summary>
    /// Works like download_required but over medias, with force passed through. The callbacks wrap
    /// the given actions, which are invoked only when the request fires them.
    /// </summary>
    public CacheFileRequest download_all_required(Action next, Action cancel, bool force)
    {
        CacheFileRequest request = new CacheFileRequest();
        foreach (ElsatorMedia media in this.medias)
        {
            request.merge(media.download_required(force));
        }
        request.next_callback = () =>
        {
            next.Invoke();
        };
        request.cancel_callback = () =>
        {
            cancel.Invoke();
        };
        return request;
    }

    void post_files()
    {
        if (Core.get_instance().is_dynamic() && !(Core.get_instance().is_offline()))
        {
            Debug.Log("post_files this app is dynamic");
            ensure_files();
        }
    }

    /// <summary>
    /// Calls ensure_existence on every file in the bundle, including files that never became
    /// renditions.
    /// </summary>
    public void ensure_files()
    {
        Debug.Log("ensure_files");
        foreach (ElsatorFile file in files)
        {
            file.ensure_existence();
        }
    }

    public void post_core_update()
    {
    }

    static protected DataManager instance = null;

    public void init()
    {
        this.init_levels();
    }
    /// <summary>
    /// Creates the instance on the first call and returns that same instance afterwards.
    /// </summary>
    public static DataManager get_instance()
    {
        if (instance == null)
        {
            instance = new DataManager();
        }
        return instance;
    }
    /// <summary>
    /// Loads 22 level tables from JSON resources under Levels, independently of the bundle.
    /// </summary>
    public void init_levels()
    {
        this.font_levels = simple_json.JsonFill.create_from_resource<List<ElsatorFontLevel>>("Levels/ElsatorFontLevel");
        this.aws_levels = simple_json.JsonFill.create_from_resource<List<ElsatorAwsLevel>>("Levels/ElsatorAwsLevel");
        this.setting_levels = simple_json.JsonFill.create_from_resource<List<ElsatorSettingLevel>>("Levels/ElsatorSettingLevel");
        this.platform_levels = simple_json.JsonFill.create_from_resource<List<ElsatorPlatformLevel>>("Levels/ElsatorPlatformLevel");
        this.category_levels = simple_json.JsonFill.create_from_resource<List<ElsatorCategoryLevel>>("Levels/ElsatorCategoryLevel");
        this.dialog_levels = simple_json.JsonFill.create_from_resource<List<ElsatorDialogLevel>>("Levels/ElsatorDialogLevel");
        this.color_levels = simple_json.JsonFill.create_from_resource<List<ElsatorColorLevel>>("Levels/ElsatorColorLevel");
        this.incident_levels = simple_json.JsonFill.create_from_resource<List<ElsatorIncidentLevel>>("Levels/ElsatorIncidentLevel");
        this.scene_levels = simple_json.JsonFill.create_from_resource<List<ElsatorSceneLevel>>("Levels/ElsatorSceneLevel");
        this.link_levels = simple_json.JsonFill.create_from_resource<List<ElsatorLinkLevel>>("Levels/ElsatorLinkLevel");
        this.error_levels = simple_json.JsonFill.create_from_resource<List<ElsatorErrorLevel>>("Levels/ElsatorErrorLevel");
        this.location_levels = simple_json.JsonFill.create_from_resource<List<ElsatorLocationLevel>>("Levels/ElsatorLocationLevel");
        this.sidebar_levels = simple_json.JsonFill.create_from_resource<List<ElsatorSidebarLevel>>("Levels/ElsatorSidebarLevel");
        this.font_size_levels = simple_json.JsonFill.create_from_resource<List<ElsatorFontSizeLevel>>("Levels/ElsatorFontSizeLevel");
        this.grade_levels = simple_json.JsonFill.create_from_resource<List<ElsatorGradeLevel>>("Levels/ElsatorGradeLevel");
        this.tutorial_levels = simple_json.JsonFill.create_from_resource<List<ElsatorTutorialLevel>>("Levels/ElsatorTutorialLevel");
        this.branding_levels = simple_json.JsonFill.create_from_resource<List<ElsatorBrandingLevel>>("Levels/ElsatorBrandingLevel");
        this.resource_levels = simple_json.JsonFill.create_from_resource<List<ElsatorResourceLevel>>("Levels/ElsatorResourceLevel");
        this.addon_levels = simple_json.JsonFill.create_from_resource<List<ElsatorAddonLevel>>("Levels/ElsatorAddonLevel");
        this.store_levels = simple_json.JsonFill.create_from_resource<List<ElsatorStoreLevel>>("Levels/ElsatorStoreLevel");
        this.template_levels = simple_json.JsonFill.create_from_resource<List<ElsatorTemplateLevel>>("Levels/ElsatorTemplateLevel");
        this.feature_levels = simple_json.JsonFill.create_from_resource<List<ElsatorFeatureLevel>>("Levels/ElsatorFeatureLevel");
    }
}
