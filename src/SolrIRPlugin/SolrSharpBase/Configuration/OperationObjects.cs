/*
 * Builds single-command JSON properties for the Solr schema and config APIs. Every class
 * implements IOpObject, and GetJson pairs the command name from GetName with a body. GetName looks
 * up an OpType value's OpTypeInfo attribute and returns its OperationName. Field and copy-field
 * classes gather their body in a dictionary keyed by their Option enum names, which setters fill
 * and JToken.FromObject serializes. Component classes send a caller-supplied JObject unchanged.
 * Property classes build their body from Name and Value.
 */
using System.Collections.Generic;
using DM2WebLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolrIRPlugin.SolrSharpBase.Configuration 
{
	public class DeleteFieldObject : IOpObject
	{
		public enum Option
		{
			name
		}
		/// <summary>
		/// Keys come from Option.name.ToString(), so setting Name to "x" gives GetJson a body of
		/// {"name":"x"}.
		/// </summary>
		Dictionary<string, object> map = new Dictionary<string, object>();
		/// <summary>
		/// A write-only property: the value can be read back only through GetJson.
		/// </summary>
		public string Name { set => map[Option.name.ToString()] = value; }
		public string GetName()
		{
			return OpType.DELETE_FIELD.GetCustomAttributes<OpTypeInfo>().OperationName;
		}
		public List<string> GetKeyNames()
		{
			throw new System.NotImplementedException();
		}
		public JProperty GetJson()
		{
			// The result has the form "operationName": {"name": ...}. With Name never set, the
			// body is an empty object.
			return new JProperty(GetName(), JToken.FromObject(map));
		}
	}
	public class AddDynamicFieldObject : BaseFieldObject
	{
		public override string GetName()
		{
			return OpType.ADD_DYNAMIC_FIELD.GetCustomAttributes<OpTypeInfo>().OperationName;
		}
	}
	public class ReplaceDynamicFieldObject : BaseFieldObject
	{
		public override string GetName()
		{
			return OpType.REPLACE_DYNAMIC_FIELD.GetCustomAttributes<OpTypeInfo>().OperationName;
		}
	}
	/// <summary>
	/// Same shape as DeleteFieldObject, but the command name comes from DELETE_DYNAMIC_FIELD.
	/// </summary>
	public class DeleteDynamicFieldObject : IOpObject
	{
		public enum Option
		{
			name
		}
		Dictionary<string, object> map = new Dictionary<string, object>();
		public string Name { set => map[Option.name.ToString()] = value; }
		public string GetName()
		{
			return OpType.DELETE_DYNAMIC_FIELD.GetCustomAttributes<OpTypeInfo>().OperationName;
		}
		public List<string> GetKeyNames()
		{
			throw new System.NotImplementedException();
		}
		public JProperty GetJson()
		{
			return new JProperty(GetName(), JToken.FromObject(map));
		}
	}
	/// <summary>
	/// Subclasses supply only the command name, and both add and remove share the source/dest body
	/// built here.
	/// </summary>
	public abstract class CopyFieldType : IOpObject
	{
		public enum Option
		{
			source,
			dest,
			maxChars
		}
		Dictionary<string, object> map = new Dictionary<string, object>();
		public abstract string GetName();
		public string Source { set => map[Option.source.ToString()] = value; }
		/// <summary>
		/// Destination and Destinations write the same "dest" key, so the last one set wins, either
		/// as one string or as a JSON array.
		/// </summary>
		public string Destination { set => map[Option.dest.ToString()] = value; }
		public List<string> Destinations { set => map[Option.dest.ToString()] = value; }
		public List<string> GetKeyNames()
		{
			throw new System.NotImplementedException();
		}
		public JProperty GetJson()
		{
			return new JProperty(GetName(), JToken.FromObject(map));
		}
	}
	public class AddCopyFieldType : CopyFieldType
	{
		public override string GetName()
		{
			return OpType.ADD_COPY_FIELD.GetCustomAttributes<OpTypeInfo>().OperationName;
		}
	}
	public class RemoveCopyFieldType : CopyFieldType
	{
		public override string GetName()
		{
			return OpType.DELETE_COPY_FIELD.GetCustomAttributes<OpTypeInfo>().OperationName;
		}
	}
	public abstract class BaseComponentType : IOpObject
	{
		public enum Option
		{
			name
		}
		protected CVInfoRetrievalService.DataContract.ConfigComponentName currentComponentName;
		protected JObject componentRequest;
		public abstract string GetName();
		/// <summary>
		/// The JObject is stored by reference and sent as the command body in GetJson.
		/// </summary>
		public BaseComponentType(CVInfoRetrievalService.DataContract.ConfigComponentName currentComponentName, JObject inputValue)
		{
			this.currentComponentName = currentComponentName;
			componentRequest = inputValue;
		}
		public List<string> GetKeyNames()
		{
			throw new System.NotImplementedException();
		}
		public JProperty GetJson()
		{
			return new JProperty(GetName(), componentRequest);
		}
	}
	public class AddComponent : BaseComponentType
	{
		public AddComponent(CVInfoRetrievalService.DataContract.ConfigComponentName inpCompName, JObject inputValue) : base(inpCompName, inputValue)
		{ }
		public override string GetName()
		{
			// OperationName is used as a format string, and the component name's ToString is
			// passed as argument 0.
			return string.Format(OpType.ADD_COMPONENT.GetCustomAttributes<OpTypeInfo>().OperationName, currentComponentName.ToString());
		}
	}
	public class UpdateComponent : BaseComponentType
	{
		public UpdateComponent(CVInfoRetrievalService.DataContract.ConfigComponentName inpCompName, JObject inputValue) : base(inpCompName, inputValue)
		{}
		public override string GetName()
		{
			return string.Format(OpType.REPLACE_COMPONENT.GetCustomAttributes<OpTypeInfo>().OperationName, currentComponentName.ToString());
		}
	}
	public abstract class BasePropertyType : IOpObject
	{
		public string Name { get; set; }
		public string Value { get; set; }
		/// <summary>
		/// Chooses between the DEFAULT and user variants of the command in the subclasses' GetName.
		/// </summary>
		protected CVInfoRetrievalService.DataContract.ConfigPropertyType PropertyType { get; set; }
		public BasePropertyType(CVInfoRetrievalService.DataContract.ConfigPropertyType type) => PropertyType = type;
		public List<string> GetKeyNames() 
		{
			throw new System.NotImplementedException();
		}
		public abstract string GetName();
		public abstract JProperty GetJson();
	}
	public class SetPropertyType : BasePropertyType
	{
		public SetPropertyType(CVInfoRetrievalService.DataContract.ConfigPropertyType type) : base(type)
		{ }
		public override string GetName()
		{
			// DEFAULT maps to the default-property command, and any other ConfigPropertyType maps
			// to the user-property command.
			return (PropertyType == CVInfoRetrievalService.DataContract.ConfigPropertyType.DEFAULT ?
				OpType.SET_DEFAULT_PROPERTY :
				OpType.SET_USER_PROPERTY).GetCustomAttributes<OpTypeInfo>().OperationName;
		}
		public override JProperty GetJson()
		{
			// The body holds one entry: Name = "a" with Value = "b" gives {"a":"b"}.
			var jObj = new JObject();
			jObj[Name] = Value;
			return new JProperty(GetName(), jObj);
		}
	}
	public class UnSetPropertyType : BasePropertyType
	{
		public UnSetPropertyType(CVInfoRetrievalService.DataContract.ConfigPropertyType type) : base(type)
		{ }
		public override string GetName()
		{
			return (PropertyType == CVInfoRetrievalService.DataContract.ConfigPropertyType.DEFAULT ?
				OpType.UNSET_DEFAULT_PROPERTY :
				OpType.UNSET_USER_PROPERTY).GetCustomAttributes<OpTypeInfo>().OperationName;
		}
		public override JProperty GetJson()
		{
			// Unset sends just the property name as a string value, with no object around it.
			return new JProperty(GetName(), Name);
		}
	}
}
