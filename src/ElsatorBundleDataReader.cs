/*
 * Groups the reader records of one bundle into one list per element type, from medias and hotspots
 * to effects and questions.
 */
using Google.ProtocolBuffers;
using System.Collections.Generic;

public class ElsatorBundleDataReader
{
    public List<ElsatorMediaReader> medias;
    public List<ElsatorHotspotReader> hotspots;
    public List<ElsatorLinkReader> links;
    public List<ElsatorActionReader> actions;
    public List<ElsatorInputReader> inputs;
    public List<ElsatorBrandingReader> brandings;
    public List<ElsatorFolderReader> folders;
    public List<ElsatorEffectReader> effects;
    public List<ElsatorQuestionReader> questions;
}
