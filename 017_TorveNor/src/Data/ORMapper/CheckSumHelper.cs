using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Contains helper methods to facilitate computing the check-sum of data entities and determining if two check-sums are equal.
    /// </summary>
    public class CheckSumHelper
    {
        /// <summary>
        /// Calculates the check sum.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <param name="setOrigionalData">Specifies whether or not to call SetOriginalData on the object.
        /// Only setting to False for performance reasons when you don't need to use the OriginalData.</param>
        /// <returns></returns>
        public static byte[] CalculateCheckSum(IORMEntity obj, bool setOrigionalData = true)
        {
            if(obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            byte[] data = null;

            Dictionary<string, object> values = null;

            // only initialize if going to use
            if (obj.ShouldTrackValues)
            {
                values = new Dictionary<string, object>();
            }

            IORMEntity extData = null;

            // Extension data is read only when it was already fetched, so computing a check-sum
            // never forces a load of the extension data by itself.
            if (obj is AbstractEntity && ((AbstractEntity) obj).extensionData.WasFetched() && ((AbstractEntity)obj).ExtensionData != null)
                extData = ((AbstractEntity) obj).ExtensionData;

            if (extData != null)
            {
                // The values map is also created when only the extension data tracks values. Its
                // fields are recorded first, so a field of the same name on the main object later
                // overwrites it.
                if (obj.ShouldTrackValues || extData.ShouldTrackValues)
                {
                    if (values == null)
                    {
                        values = new Dictionary<string, object>();
                    }

                    // The string built from the extension data is discarded. Only its values reach
                    // the map, so extension fields never change the hash.
                    GetValuesFields(extData, ref values);
                }
            }

            // Get the string for a object.  This will recursively get all the values for all child! not relationship objects.
            // for example, if this object has a client reference object it will call GetObjectValueString to get the string
            // for the child and append it to this objects string
            string returnString = CheckSumHelper.GetValuesFields(obj, ref values);

            // Encoding.Default depends on the platform, so two processes with different defaults
            // can produce different hashes for the same record. Compare check-sums only when they
            // were computed on the same runtime.
            data = Encoding.Default.GetBytes(returnString);

            // if this is the first time calculating the check-sum we want to save the origional data
            if (setOrigionalData && obj.ShouldTrackValues)
            {
                // Only reached when ShouldTrackValues is true, which is the case where values was
                // created earlier, so values is not null here.
                obj.SetOrigionalData(values.Select(s => new DataPair(s.Key, s.Value)).ToArray());
            }

            // if data is null then this object is empty and has no string so its checkSum is null
            if (data == null)
            {
                return null;
            }

            // SHA-512 always yields 64 bytes, so any two non-null results from this method have
            // equal lengths.
            return new System.Security.Cryptography.SHA512Managed().ComputeHash(data);
        }

        /// <summary>
        /// Calculates a check-sum on a group of object identifiers.
        /// </summary>
        /// <param name="items">An array of objects to calculate the check sum from.</param>
        /// <returns>Returns a check sum.</returns>
        public static byte[] CalculateCheckSum(IORMEntity[] items)
        {
            if (items == null)
                return null;

            string returnString = string.Empty;

            foreach (IORMEntity entity in items)
            {
                if (entity == null)
                    continue;

                // The key is read with the entity's new-state flag, so new and stored entities may
                // be keyed differently. Entities without a key are skipped.
                var keyOnObject = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, entity.IsNew());

                if (keyOnObject == null)
                    continue;

                // Logically deleted entities are left out, so deleting an item changes the group
                // check-sum the same way removing it would.
                if (!(entity is ILogicalDeleteEntity) || !((ILogicalDeleteEntity) entity).Deleted)
                    returnString += keyOnObject;
            }

            // Null is returned when every item is null, keyless or deleted, and for an empty
            // array. This matches how CheckSumEquals treats two nulls as equal.
            if (string.IsNullOrEmpty(returnString))
                return null;

            var data = Encoding.Default.GetBytes(returnString);

            if (ArrayUtilities.IsEmpty(data))
                return null;

            return new System.Security.Cryptography.SHA512Managed().ComputeHash(data);
        }

        /// <summary>
        /// Determines whether or not the two hash'e are equal.  If they are not equal then the data needs to be reloaded
        /// The code external to this object is calling this method to determine if this object is the same as the one in the database.
        /// </summary>
        /// <param name="s1">The s1.</param>
        /// <param name="s2">The s2.</param>
        /// <returns></returns>
        public static bool CheckSumEquals(byte[] s1, byte[] s2)
        {
            // in the case that one of the hash's is null, and the other is not then the
            // check sum equal is false
            if (s1 == null && s2 != null || s2 == null && s1 != null)
            {
                return false;
            }
            // if both are null then equals is true
            if (s1 == null && s2 == null)
            {
                return true;
            }

            // The length check is a shortcut. The structural comparison below would also return
            // false on differing lengths.
            if (s1 != null && s2 != null && s1.Length != s2.Length)
                return false;

            return ((System.Collections.IStructuralEquatable)s1).Equals(s2, System.Collections.StructuralComparisons.StructuralEqualityComparer);
        }

        internal static string GetValuesFields(IORMEntity obj, ref Dictionary<string, object> values)
        {
             if(obj == null)
                return null;

            // The members come from DataUtilities with the flags (true, false) for this concrete
            // runtime type, so subclasses contribute their own fields.
            var members =  DataUtilities.GetDataMemberAccessorsForClass(obj.GetType(), true, false);

            string returnString = string.Empty;

            foreach(var memberAccess in members)
            {
                // Members marked NoApplyToDirty are left out of both the hash string and the
                // tracked values, so changing them never makes the record look changed.
                if (NoApplyToDirtyAttribute.Of(memberAccess.Target) != null)
                    continue;
                
                Type type = memberAccess.DataType;
                
                // test to see if this field is a relationship object and if so then we want to get the value strings for the enities its containing
                if (typeof(IORMBaseRelationship).IsAssignableFrom(type))
                {
                    // A relationship contributes only the primary keys of the entities it holds,
                    // not their field values. Changing a child's fields therefore leaves the
                    // parent's check-sum unchanged.
                    var val = memberAccess.GetValue(obj) as IORMBaseRelationship;

                    if (val != null)
                    {

                        var containedEnities = new List<IORMEntity>();

                        if (val is IORMContainerRelationship)
                        {
                            var entities = (val as IORMContainerRelationship).GetItems();

                            if (entities != null)
                                containedEnities.AddRange(entities);
                        }
                        else if (val is IORMRelationship)
                        {
                            var entity = (val as IORMRelationship).EntityObject;

                            if (entity != null)
                                containedEnities.Add((IORMEntity) entity);
                        }

                        foreach (var containedEnity in containedEnities)
                        {
                            // Keys are read with the new-state flag forced to false, unlike the
                            // group overload, which passes IsNew().
                            string valueString = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(containedEnity, false);

                            if(valueString != null)
                                returnString += valueString;
                        }

                        // if the object should track values and we are processing the relationships then
                        // we want to save off the  values so that we can use them
                        if (values != null && containedEnities.Count > 0)
                            values[memberAccess.Name] = containedEnities.ToArray();
                    }
                    continue;
                }

                bool isArray = false;
                // get the tpye of the value
                if (type.IsArray)
                {
                    // if  its an array then get the array type
                    type = type.GetElementType();

                    // then set a flag the tells the converter this valus is an array
                    isArray = true;
                }


                // get the orm attribute
                ORMFieldAttribute ormField = ORMFieldAttribute.Of(memberAccess);

                // if it has one then process....
                if (ormField != null)
                {
                    Object value = null;

                    // get the converter
                    IORMFieldConverter converter = null;
                    
                    converter = ormField.GetConverter(memberAccess);
                    

                    // if we have a converter then convert the value, otherwise use the raw value
                    if (converter != null)
                    {
                        value = converter.GetValue(obj, type, isArray, memberAccess.Name, memberAccess);
                    }
                    else
                    {
                        value = memberAccess.GetValue(obj);
                    }

                    // add the string to the  string we are building
                    if (value != null)
                    {
                        // A null value adds nothing to the string. A null field and an
                        // empty-string field therefore produce the same hash input.
                        returnString += value;
                    }

                    // if the object should track values and we aren't processing the relationships then
                    // we want to save off the  values so that we can use them
                    if (values != null)
                        values[memberAccess.Name] = value;

                }
            }
            return returnString;
        }
    }
}
