// Stand-in for LitJson (JsonMapper): a working replacement that hands the work to Newtonsoft.Json.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
	public class JsonException : Exception
	{
		public JsonException(string message, Exception inner) : base(message, inner) { }
	}

	public class JsonMapper
	{
		const int MaxDepth = 100;

		// As LitJson: every public field and property, whatever attributes they carry.
		sealed class PublicMembersResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Ignored = false;
				return property;
			}
		}

		// LitJson refuses objects nested deeper than its limit (e.g. a type whose property returns a new one of its own kind).
		sealed class DepthLimitedWriter : JsonTextWriter
		{
			public DepthLimitedWriter(TextWriter writer) : base(writer) { }

			public override void WriteStartObject()
			{
				Check();
				base.WriteStartObject();
			}

			public override void WriteStartArray()
			{
				Check();
				base.WriteStartArray();
			}

			void Check()
			{
				if (Top >= MaxDepth) throw new JsonSerializationException("Max allowed object depth reached while trying to export to JSON");
			}
		}

		/// <summary>
		/// With loops ignored, a member pointing back to an object being written is left out, where
		/// LitJson recurses into it until its depth limit throws.
		/// </summary>
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new PublicMembersResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			DateParseHandling = DateParseHandling.None,
			Culture = CultureInfo.InvariantCulture,
			MaxDepth = MaxDepth,
		};

		public static string ToJson(object obj)
		{
			try
			{
				StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
				using (DepthLimitedWriter writer = new DepthLimitedWriter(text))
				{
					JsonSerializer.Create(settings).Serialize(writer, obj);
				}
				return text.ToString();
			}
			catch (Newtonsoft.Json.JsonException e)
			{
				throw new JsonException(e.Message, e);
			}
		}

		public static T ToObject<T>(string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(json, settings);
			}
			catch (Newtonsoft.Json.JsonException e)
			{
				throw new JsonException(e.Message, e);
			}
		}
	}
}
