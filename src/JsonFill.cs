using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace simple_json {
	/// <summary>
	/// JSON to and from the public instance fields of plain classes (Newtonsoft.Json underneath).
	/// Filling is lenient: a value whose JSON type does not fit its field (a string id on an
	/// ElsatorMedia field, an "rgba(...)" string on a Color) is skipped and the field keeps its
	/// initial value, as does a field whose key is absent. Malformed JSON still throws.
	/// </summary>
	public static class JsonFill {
		class field_resolver : DefaultContractResolver {
			protected override List<MemberInfo> GetSerializableMembers (Type type) {
				// Engine objects and delegates are live references, not data.
				return type.GetFields (BindingFlags.Public | BindingFlags.Instance)
					.Where (f => !typeof(UnityEngine.Object).IsAssignableFrom (f.FieldType) && !typeof(Delegate).IsAssignableFrom (f.FieldType))
					.Cast<MemberInfo> ().ToList ();
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new field_resolver (),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			DateParseHandling = DateParseHandling.None,
			Error = (sender, args) => {
				// Only a value inside an object or list is skipped; an unreadable document throws.
				if (args.ErrorContext.Member != null) {
					args.ErrorContext.Handled = true;
				}
			},
		};

		public static T create<T> (string json) {
			return JsonConvert.DeserializeObject<T> (json, settings);
		}

		/// <summary>
		/// Parses the TextAsset at the Resources path; default(T) when it is missing.
		/// </summary>
		public static T create_from_resource<T> (string resources_path) {
			TextAsset asset = Resources.Load (resources_path) as TextAsset;
			if (asset == null) {
				Debug.Log ("JsonFill: no resource " + resources_path);
				return default(T);
			}
			return create<T> (asset.text);
		}

		public static string instance_to_json_string (object instance) {
			return JsonConvert.SerializeObject (instance, settings);
		}
	}
}
