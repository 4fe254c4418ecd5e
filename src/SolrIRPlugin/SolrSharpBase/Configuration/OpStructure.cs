/*
 * Describes schema and configuration edit operations. Each OpType member except NONE carries an
 * OpTypeInfo attribute giving its operation name, and some also name the object type that supplies
 * the operation body. AttributeUsage limits OpTypeInfo to fields, so code reading it has to go
 * through reflection on the enum member's field.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SolrIRPlugin.SolrSharpBase.Configuration
{
    [AttributeUsage(AttributeTargets.Field)]
    public class OpTypeInfo : Attribute {
        public string OperationName { get; set; }
        /// <summary>
        /// Only ADD_FIELD and ADD_FIELD_TYPE set this, so for every other member it stays null.
        /// </summary>
        public Type TypeOf { get; set; }
    }

    /// <summary>
    /// Contract for an operation body: its name, the key names it uses, and its JSON form as one
    /// JProperty.
    /// </summary>
    public interface IOpObject {
        string GetName();
        List<string> GetKeyNames();
        JProperty GetJson();
    }

    public enum OpType {
        /// <summary>
        /// NONE has no OpTypeInfo, so a lookup of its operation name finds no attribute.
        /// </summary>
        NONE,
        [OpTypeInfo(OperationName = "add-field", TypeOf = typeof(AddFieldObject))]
        ADD_FIELD,
        [OpTypeInfo(OperationName = "delete-field")]
        DELETE_FIELD,
        [OpTypeInfo(OperationName = "replace-field")]
        REPLACE_FIELD,
        [OpTypeInfo(OperationName = "add-dynamic-field")]
        ADD_DYNAMIC_FIELD,
        [OpTypeInfo(OperationName = "replace-dynamic-field")]
        REPLACE_DYNAMIC_FIELD,
        [OpTypeInfo(OperationName = "delete-dynamic-field")]
        DELETE_DYNAMIC_FIELD,
        [OpTypeInfo(OperationName = "add-field-type", TypeOf = typeof(IOpObject))]
        ADD_FIELD_TYPE,
        [OpTypeInfo(OperationName = "delete-field-type")]
        DELETE_FIELD_TYPE,
        [OpTypeInfo(OperationName = "add-copy-field")]
        ADD_COPY_FIELD,
        [OpTypeInfo(OperationName = "delete-copy-field")]
        DELETE_COPY_FIELD,
        [OpTypeInfo(OperationName = "replace-field-type")]
        REPLACE_FIELD_TYPE,
        /// <summary>
        /// These three names hold a {0} placeholder, so with string.Format and a component name
        /// such as "searchComponent", ADD-{0} gives ADD-searchComponent.
        /// </summary>
        [OpTypeInfo(OperationName = "ADD-{0}")]
        ADD_COMPONENT,
		[OpTypeInfo(OperationName = "UPDATE-{0}")]
        REPLACE_COMPONENT,
		[OpTypeInfo(OperationName = "DELETE-{0}")]
        DELETE_COMPONENT,
        [OpTypeInfo(OperationName = "set-property")]
        SET_DEFAULT_PROPERTY,
        [OpTypeInfo(OperationName = "unset-property")]
        UNSET_DEFAULT_PROPERTY,
        [OpTypeInfo(OperationName = "set-user-property")]
        SET_USER_PROPERTY,
        [OpTypeInfo(OperationName = "unset-user-property")]
        UNSET_USER_PROPERTY
    };
    
}
