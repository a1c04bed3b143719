/*
 * Defines two plain data holders. ColumnData is a persisted settings object for one column: its
 * title, width, bold flag and a percentage font-size increase, all classified under the "Title"
 * group, with ToString showing the title. CSVRowData is a serializable row of up to 49 string
 * cells held in fixed, individually named members; GetValues reads them back in order as one
 * array, so cell positions map one to one onto Field01 through Field49. Neither type validates or
 * transforms the values it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Each setting pairs a WritableValue backing field with a property carrying
    /// PropertyClassification; a new setting should follow the same pairing.
    /// </summary>
    [Writable]
    public class ColumnData
    {
        /// <summary>
        /// Null by default; ToString relies on this to choose between the title and the type name.
        /// </summary>
        [WritableValue]
        private String title;
        /// <summary>
        /// All four properties share classification order 0 and the same "Title" category array;
        /// the setter stores the value unchanged, including null.
        /// </summary>
        [PropertyClassification(0, "Title Setup", new string[] { "Title" })]
        public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        /// <summary>
        /// Stored as given with no range check, so zero or negative widths pass straight through to
        /// whatever consumes them.
        /// </summary>
        [WritableValue]
        private int width;
        [PropertyClassification(0, "Column Width", new string[] { "Title" })]
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }
        /// <summary>
        /// Defaults to false, so a title is not bold unless this is set.
        /// </summary>
        [WritableValue]
        private bool bold;
        [PropertyClassification(0, "Is Bold", new string[] { "Title" })]
        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }
        /// <summary>
        /// The label reads it as a percentage, so 25 would mean a font a quarter larger; the
        /// default 0 means no increase.
        /// </summary>
        [WritableValue]
        private int fontSizeIncrease = 0;
        [PropertyClassification(0, "Percent Increase In Font Size", new string[] { "Title" })]
        public int FontSizeIncreasePercent
        {
            get { return fontSizeIncrease; }
            set { fontSizeIncrease = value; }
        }

        /// <summary>
        /// With no title it falls back to object's default, the full type name, while an empty
        /// title is returned as an empty string.
        /// </summary>
        public override string ToString()
        {
            if (title == null)
            {
                return base.ToString();
            }
            return title;
        }
    }



    /// <summary>
    /// Only the 49 public properties carry DataMember, so under DataContract serialization they,
    /// not the private fields, form the serialized shape, named Field01 through Field49.
    /// </summary>
    [DataContract]
    public class CSVRowData
    {
        /// <summary>
        /// One backing field per cell; a cell never set stays null and GetValues returns it as null
        /// in its position.
        /// </summary>
        private String field01;
        private String field02;
        private String field03;
        private String field04;
        private String field05;
        private String field06;
        private String field07;
        private String field08;
        private String field09;
        private String field10;
        private String field11;
        private String field12;
        private String field13;
        private String field14;
        private String field15;
        private String field16;
        private String field17;
        private String field18;
        private String field19;
        private String field20;
        private String field21;
        private String field22;
        private String field23;
        private String field24;
        private String field25;
        private String field26;
        private String field27;
        private String field28;
        private String field29;
        private String field30;
        private String field31;
        private String field32;
        private String field33;
        private String field34;
        private String field35;
        private String field36;
        private String field37;
        private String field38;
        private String field39;
        private String field40;
        private String field41;
        private String field42;
        private String field43;
        private String field44;
        private String field45;
        private String field46;
        private String field47;
        private String field48;
        private String field49;

        /// <summary>
        /// The two-digit numbering matches the name GetValues builds from its counter; renaming or
        /// renumbering any property breaks that match for its position.
        /// </summary>
        [DataMember]
        public String Field01 { get { return field01; } set { field01 = value; } }
        [DataMember]
        public String Field02 { get { return field02; } set { field02 = value; } }
        [DataMember]
        public String Field03 { get { return field03; } set { field03 = value; } }
        [DataMember]
        public String Field04 { get { return field04; } set { field04 = value; } }
        [DataMember]
        public String Field05 { get { return field05; } set { field05 = value; } }
        [DataMember]
        public String Field06 { get { return field06; } set { field06 = value; } }
        [DataMember]
        public String Field07 { get { return field07; } set { field07 = value; } }
        [DataMember]
        public String Field08 { get { return field08; } set { field08 = value; } }
        [DataMember]
        public String Field09 { get { return field09; } set { field09 = value; } }
        [DataMember]
        public String Field10 { get { return field10; } set { field10 = value; } }
        [DataMember]
        public String Field11 { get { return field11; } set { field11 = value; } }
        [DataMember]
        public String Field12 { get { return field12; } set { field12 = value; } }
        [DataMember]
        public String Field13 { get { return field13; } set { field13 = value; } }
        [DataMember]
        public String Field14 { get { return field14; } set { field14 = value; } }
        [DataMember]
        public String Field15 { get { return field15; } set { field15 = value; } }
        [DataMember]
        public String Field16 { get { return field16; } set { field16 = value; } }
        [DataMember]
        public String Field17 { get { return field17; } set { field17 = value; } }
        [DataMember]
        public String Field18 { get { return field18; } set { field18 = value; } }
        [DataMember]
        public String Field19 { get { return field19; } set { field19 = value; } }
        [DataMember]
        public String Field20 { get { return field20; } set { field20 = value; } }
        [DataMember]
        public String Field21 { get { return field21; } set { field21 = value; } }
        [DataMember]
        public String Field22 { get { return field22; } set { field22 = value; } }
        [DataMember]
        public String Field23 { get { return field23; } set { field23 = value; } }
        [DataMember]
        public String Field24 { get { return field24; } set { field24 = value; } }
        [DataMember]
        public String Field25 { get { return field25; } set { field25 = value; } }
        [DataMember]
        public String Field26 { get { return field26; } set { field26 = value; } }
        [DataMember]
        public String Field27 { get { return field27; } set { field27 = value; } }
        [DataMember]
        public String Field28 { get { return field28; } set { field28 = value; } }
        [DataMember]
        public String Field29 { get { return field29; } set { field29 = value; } }
        [DataMember]
        public String Field30 { get { return field30; } set { field30 = value; } }
        [DataMember]
        public String Field31 { get { return field31; } set { field31 = value; } }
        [DataMember]
        public String Field32 { get { return field32; } set { field32 = value; } }
        [DataMember]
        public String Field33 { get { return field33; } set { field33 = value; } }
        [DataMember]
        public String Field34 { get { return field34; } set { field34 = value; } }
        [DataMember]
        public String Field35 { get { return field35; } set { field35 = value; } }
        [DataMember]
        public String Field36 { get { return field36; } set { field36 = value; } }
        [DataMember]
        public String Field37 { get { return field37; } set { field37 = value; } }
        [DataMember]
        public String Field38 { get { return field38; } set { field38 = value; } }
        [DataMember]
        public String Field39 { get { return field39; } set { field39 = value; } }
        [DataMember]
        public String Field40 { get { return field40; } set { field40 = value; } }
        [DataMember]
        public String Field41 { get { return field41; } set { field41 = value; } }
        [DataMember]
        public String Field42 { get { return field42; } set { field42 = value; } }
        [DataMember]
        public String Field43 { get { return field43; } set { field43 = value; } }
        [DataMember]
        public String Field44 { get { return field44; } set { field44 = value; } }
        [DataMember]
        public String Field45 { get { return field45; } set { field45 = value; } }
        [DataMember]
        public String Field46 { get { return field46; } set { field46 = value; } }
        [DataMember]
        public String Field47 { get { return field47; } set { field47 = value; } }
        [DataMember]
        public String Field48 { get { return field48; } set { field48 = value; } }
        [DataMember]
        public String Field49 { get { return field49; } set { field49 = value; } }


        /// <summary>
        /// Returns exactly 49 entries, cell i at index i − 1, with nulls kept in place; the
        /// do-while starts at 1 and stops once the counter passes 49.
        /// </summary>
        public String[] GetValues()
        {
            List<String> result = new List<string>();
            int i = 1;
            do
            {
                // Pads numbers below ten with a leading zero, so i = 7 gives "Field07" and i = 12
                // gives "Field12", then fetches an accessor for that member by name on every pass.
                DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(typeof(CSVRowData), "Field" + (i < 10 ? "0" + i : "" + i));
                // The as cast yields null instead of throwing for a non-string value; since every
                // member is a String, in practice it only keeps empty cells as null.
                result.Add(accessor.GetValue(this) as String);
                i++;
            } while (i <= 49);
            return result.ToArray();
        }
    }
}
