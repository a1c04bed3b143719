/*
 * Drives a property-grid page model that fills phone specifications from built-in tables. Three
 * selector properties, Phones, GamePhone and MobilePhones, each take a model name from a hidden
 * option list. Each selector's setter stores the name, fills a group of dependent properties
 * through private Set helpers that switch on that exact string, and only then raises
 * PropertyChanged for each dependent name. Most helpers return a value that the setter assigns.
 * The memory, colour, video quality, WLAN and speed helpers instead write a private option array
 * and pick a default entry from it themselves.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Runtime.Serialization;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid
{
    /// <summary>
    /// The two category names declared here appear again as exact strings in the
    /// PropertyClassificationAttribute arrays of the gaming and company properties below, so a
    /// rename has to be made in both places.
    /// </summary>
    [CategoryInDialog("Gaming Phones", Collapsed = false, InDialog = true)]
    [CategoryInDialog("Mobile Company",Collapsed =false, InDialog =true)]
    public class UpdateProperty : AbstractFolderEntity, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the three selectors and OperatingSystem. The field mobile belongs to
        /// MobilePhones. Inside every Set helper a parameter of the same name hides it, so the
        /// helpers see only the value passed in, never this field.
        /// </summary>
        private string selectedPhone,operatingSystem,selectedGamePhone,mobile;
        /// <summary>
        /// The class never assigns Id itself. It is only read and written through this
        /// auto-property.
        /// </summary>
        [ORMPrimaryKeyField]
        [PropertyHiddenAttribute]
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// FolderId holds no storage of its own. Reads and writes go straight to the base
        /// EntityFolderID, so the two names hold the same value.
        /// </summary>
        [PropertyHiddenAttribute]
        [DataMember]
        public string FolderId { get { return base.EntityFolderID; } set { base.EntityFolderID = value; } }

        /// <summary>
        /// The base value is stored first and PropertyChanged for EntityName is raised after it, so
        /// a listener reading the property in its handler sees the new name.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Data" }, "Name", -100)]
        [EmptyStringRule("Name is Required")]
        public override string EntityName { get { return base.EntityName; } set { base.EntityName = value; OnPropertyChanged(nameof(EntityName)); } }

        /// <summary>
        /// Option source for the Phones dropdown, named by string in its
        /// SelectStringEditorAttribute. A new array is built on every read. Each case label in the
        /// first-group Set helpers must match one of these strings exactly, because a C# string
        /// switch compares ordinally and case-sensitively. A model added here needs a case in every
        /// helper, or its returned properties come back null.
        /// </summary>
        [PropertyHiddenAttribute(true)]
        public String[] SmartPhones { get { return new string[] { "One Plus 7 Pro", "Apple Iphone 7", "Huawei P20 lite" }; } }

        /// <summary>
        /// The string "SmartPhones" must equal the hidden property's name above. The null rule
        /// applies to the selected name, not to the dependent values derived from it.
        /// </summary>
        [DataMember]
        [NullRuleAttribute("Phone should be selected")]
        [PropertyClassificationAttribute(0, "Select Phone",new string[] {"[Settings]"})]
        [SelectStringEditorAttribute("SmartPhones", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public String Phones {
            get { return selectedPhone; }
            // The steps run in order. The field is stored first, each dependent property is
            // computed from the same value, and all notifications follow the assignments so
            // listeners never see a half-updated group. SetMemory and SetColor assign Memory,
            // MemoryValues, Colors and ColorValues themselves instead of returning. A value
            // outside SmartPhones, null included, sets every returned property to null but leaves
            // memory and colour as they were, because those two switches have no default branch.
            set {
                selectedPhone = value;
                Technology = SetTechnology(value);
                CPU = SetCPU(value);                
                SetMemory(value);
                Camera = SetCamera(value);                
                // OperatingSystem goes through its own setter, which already raises
                // PropertyChanged. Together with the call further down, its name is announced
                // twice per selection.
                OperatingSystem =SetOS(value);
                Battery = SetBattery(value);                
                SetColor(value);
                Sensor = SetSensor(value);
                Resolution = SetResolution(value);
                NFC = SetNFC(value);
                Notch = SetNotch(value);
                CardSlot = SetCardSlot(value);
                Radio = SetRadio(value);
                Bluetooth = SetBluetooth(value);
                Price = SetPrice(value);
                // Notifications cover only the dependent values. No notification is raised here
                // for Phones itself or for the MemoryValues and ColorValues option arrays.
                OnPropertyChanged(nameof(Technology));
                OnPropertyChanged(nameof(CPU));
                OnPropertyChanged(nameof(Memory));
                OnPropertyChanged(nameof(Camera));
                OnPropertyChanged(nameof(OperatingSystem));
                OnPropertyChanged(nameof(Battery));
                OnPropertyChanged(nameof(Colors));
                OnPropertyChanged(nameof(Sensor));
                OnPropertyChanged(nameof(Resolution));
                OnPropertyChanged(nameof(NFC));
                OnPropertyChanged(nameof(Notch));
                OnPropertyChanged(nameof(CardSlot));
                OnPropertyChanged(nameof(Radio));
                OnPropertyChanged(nameof(Bluetooth));
                OnPropertyChanged(nameof(Price));
            }
        }
        
        /// <summary>
        /// Technology is a plain auto-property with no notification of its own. Listeners learn of
        /// a change only through the Phones setter.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(1, "Technology", new string[] { "[Settings]" })]
        public String[] Technology { get; set; }        
        
        /// <summary>
        /// SetTechnology returns a new array on each call, so Technology never shares an instance
        /// with an earlier selection. When no case matches, test stays null and null is returned.
        /// The other returning helpers in this class follow the same pattern.
        /// </summary>
        private String[] SetTechnology(String mobile)
        {
            String[] test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = new String[] { "GSM", "CDMA", "HSPA", "LTE" };
                    break;
                case "Apple Iphone 7":
                    test = new String[] { "GSM", "CDMA", "HSPA", "EVDO", "LTE" };
                    break;
                case "Huawei P20 lite":
                    test = new String[] { "GSM", "HSPA", "LTE" };
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(2,"Processor",new string[] { "[Settings]" })]
        public String CPU { get; set; }
        /// <summary>
        /// The result depends only on the exact model string. An unlisted value, including null,
        /// yields null.
        /// </summary>
        private String SetCPU(string mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = "Qualcomm SDM855 Snapdragon 855";
                    break;
                case "Apple Iphone 7":
                    test = "Apple A10 Fusion";
                    break;
                case "Huawei P20 lite":
                    test = "Hisilicon Kirin 710";
                    break;
            }
            return test;
        }

        /// <summary>
        /// The dropdown lists the entries of the private MemoryValues property, named here by
        /// string, so the name and the property must change together.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(3,"Memory",new string[] { "[Settings]" })]
        [SelectStringEditorAttribute("MemoryValues", TorveNor.Design.Properties.SelectStringEditorType.DropdownList,true)]
        public String Memory { get; set; }

        /// <summary>
        /// MemoryValues stays null until a recognised phone is chosen. It is replaced, not appended
        /// to, on each recognised selection.
        /// </summary>
        private String[] MemoryValues { get; set; }

        /// <summary>
        /// SetMemory replaces the option list and picks a default by fixed index. For the first
        /// SmartPhones entry, the three-element list takes index 2, so Memory becomes "6GB RAM -
        /// 128GB Storage". The second takes index 1 and the third, with two options, index 0. Each
        /// index has to stay below its own array's length, or IndexOutOfRangeException is thrown
        /// out of the Phones setter. Memory is an auto-property, so its notification comes from
        /// that setter.
        /// </summary>
        private void SetMemory(String mobile)
        {
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    MemoryValues = new string[] { "8GB RAM - 256GB Storage", "12GB RAM - 256GB Storage", "6GB RAM - 128GB Storage" };
                    Memory = MemoryValues[2];
                    break;
                case "Apple Iphone 7":
                    MemoryValues = new string[] { "2GB RAM - 32GB Storage", "2GB RAM - 128GB Storage", "2GB RAM - 256GB Storage" };
                    Memory = MemoryValues[1];
                    break;
                case "Huawei P20 lite":
                    MemoryValues = new string[] { "4GB RAM - 64GB Storage", "4GB RAM - 128GB Storage" };
                    Memory = MemoryValues[0];
                    break;
            }            
        }

        [DataMember]
        [PropertyClassificationAttribute(4, "Camera", new string[] { "[Settings]" })]
        public String[] Camera { get; set; }
        /// <summary>
        /// Both entries for a model are returned together in one array, rear first and front
        /// second.
        /// </summary>
        private String[] SetCamera(String mobile)
        {
            String[] test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = new String[] { "Rare Camera - 48 MP", "Front Camera - 16 MP" };
                    break;
                case "Apple Iphone 7":
                    test = new String[] { "Rare Camera - 12 MP", "Front Camera - 7 MP" };
                    break;
                case "Huawei P20 lite":
                    test = new String[] { "Rare Camera - 16 MP", "Front Camera - 16 MP" };
                    break;
            }            
            return test;
        }

        /// <summary>
        /// OperatingSystem differs from the other dependent properties: it has a backing field and
        /// raises PropertyChanged on every assignment. SetOS yields null for any model outside
        /// SmartPhones, and that null is the value the empty-string rule then checks.
        /// </summary>
        [DataMember]
        [EmptyStringRule("Value can not be empty", TorveNor.BreakLevel.Fatal)]
        [PropertyClassificationAttribute(5,"OeratingSystem",new string[] { "[Settings]" })]
        public String OperatingSystem { get { return operatingSystem; } set { operatingSystem = value; OnPropertyChanged(nameof(OperatingSystem)); } }
        /// <summary>
        /// Two cases return identical text. Only the exact model string decides the result, and an
        /// unlisted one gives null.
        /// </summary>
        private String SetOS(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = "Android 9.0 (Pie)";
                    break;
                case "Apple Iphone 7":
                    test = "iOS 10.0.1";
                    break;
                case "Huawei P20 lite":
                    test = "Android 9.0 (Pie)";
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(6,"Battery",new string[] { "[Settings]" })]
        public String Battery { get; set; }
        /// <summary>
        /// The result is display text with its unit included, not a number. An unlisted model gives
        /// null.
        /// </summary>
        private String SetBattery(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = "4000 mAh";
                    break;
                case "Apple Iphone 7":
                    test = "1960 mAh";
                    break;
                case "Huawei P20 lite":
                    test = "4000 mAh";
                    break;
            }
            return test;
        }
        
        /// <summary>
        /// Same arrangement as Memory: the dropdown draws on the private ColorValues property named
        /// here. Colors has no notification of its own.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(7, "Avalilable Colors", new string[] { "[Settings]" })]
        [SelectStringEditorAttribute("ColorValues", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public String Colors { get; set; }

        /// <summary>
        /// ColorValues stays null until a recognised phone is chosen.
        /// </summary>
        private String[] ColorValues { get; set; }

        /// <summary>
        /// For the second SmartPhones entry, the six-element list is stored and index 4, "Rose
        /// Gold", becomes the default Colors value. The first entry takes index 2, "Nebula Blue",
        /// and the third takes index 1. An unlisted model changes neither property.
        /// </summary>
        private void SetColor(String mobile)
        {
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    ColorValues = new String[] { "Mirror Grey", "Almond", "Nebula Blue" };
                    Colors = ColorValues[2];
                    break;
                case "Apple Iphone 7":
                    ColorValues = new String[] { "Jet Black", "Black", "Silver", "Gold", "Rose Gold", "Red" } ;
                    Colors = ColorValues[4];
                    break;
                case "Huawei P20 lite":
                    ColorValues = new String[] { "Midnight Black", "Crush Blue", "Charming Red" };
                    Colors = ColorValues[1];
                    break;
            }
        }

        [DataMember]
        [PropertyClassificationAttribute(8,"Sensor",new string[] { "[Settings]" })]
        public String[] Sensor { get; set; }
        /// <summary>
        /// Each recognised model gets its own new array. Lengths differ per model (five, six and
        /// five), so callers should not assume a fixed count.
        /// </summary>
        private String[] SetSensor(String mobile)
        {
            String[] test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = new String[] { "Fingerprint (Under Display)", "Accelerometer", "Gyro", "Proximity", "Compass" };
                    break;
                case "Apple Iphone 7":
                    test = new String[] { "Fingerprint (Front Mounted)", "Accelerometer", "Gyro", "Proximity", "Compass", "Barometer" };
                    break;
                case "Huawei P20 lite":
                    test = new String[] { "Fingerprint (Rear Mounted)", "Accelerometer", "Gyro", "Proximity", "Compass" };
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(9,"Resolution",new string[] { "[Settings]" })]
        public String Resolution { get; set; }
        /// <summary>
        /// Returned as one display string with the unit, so width and height are not parsed
        /// anywhere in this class.
        /// </summary>
        private String SetResolution(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = "1440 x 3120 pixels";
                    break;
                case "Apple Iphone 7":
                    test = "750 x 1334 pixels";
                    break;
                case "Huawei P20 lite":
                    test = "1080 x 2310 pixels";
                    break;
            }
            return test;
        }

        /// <summary>
        /// NFC is nullable because SetNFC leaves null for an unlisted model. That stays
        /// distinguishable from the false it returns for a listed one. Notch, CardSlot and Radio
        /// follow the same pattern.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(10, "Nearer Field Communication", new string[] { "[Settings]" })]
        public Boolean? NFC { get; set; }
        private Boolean? SetNFC(String mobile)
        {
            Boolean? test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = true;
                    break;
                case "Apple Iphone 7":
                    test = true;
                    break;
                case "Huawei P20 lite":
                    test = false;
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(11, "Notch Display", new string[] { "[Settings]" })]
        public Boolean? Notch { get; set; }
        /// <summary>
        /// The result follows the same three-way rule as SetNFC: true or false for a listed model,
        /// null otherwise.
        /// </summary>
        private Boolean? SetNotch(String mobile)
        {
            Boolean? test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = true;
                    break;
                case "Apple Iphone 7":
                    test = false;
                    break;
                case "Huawei P20 lite":
                    test = true;
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(12, "Card Slot", new string[] { "[Settings]" })]
        public Boolean? CardSlot { get; set; }
        private Boolean? SetCardSlot(String mobile)
        {
            Boolean? test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = false;
                    break;
                case "Apple Iphone 7":
                    test = false;
                    break;
                case "Huawei P20 lite":
                    test = true;
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(13,"Radio",new string[] { "[Settings]" })]
        public Boolean? Radio { get; set; }
        private Boolean? SetRadio(String mobile)
        {
            Boolean? test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = false;
                    break;
                case "Apple Iphone 7":
                    test = false;
                    break;
                case "Huawei P20 lite":
                    test = true;
                    break;
            }            
            return test;
        }
        [DataMember]
        [PropertyClassificationAttribute(14, "Bluetooth", new string[] { "[Settings]" })]
        public String[] Bluetooth { get; set; }
        /// <summary>
        /// The first element holds the version text and the rest list profiles. Array length varies
        /// by model.
        /// </summary>
        private String[] SetBluetooth(String mobile)
        {
            String[] test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = new String[] { "5.0", "A2DP", "LE", "aptX HD" };
                    break;
                case "Apple Iphone 7":
                    test = new String[] { "4.2", "A2DP", "LE" };
                    break;
                case "Huawei P20 lite":
                    test = new String[] { "5.0", "A2DP", "LE", "EDR", "aptX HD" };
                    break;
            }
            return test;
        }
        [DataMember]
        [PropertyClassificationAttribute(15, "Price", new string[] { "[Settings]" })]
        public String Price { get; set; }
        /// <summary>
        /// Prices are kept as display text with the currency symbol and separators already in it,
        /// so nothing here parses or compares them numerically.
        /// </summary>
        private String SetPrice(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "One Plus 7 Pro":
                    test = "₹ 52,999.00";
                    break;
                case "Apple Iphone 7":
                    test = "₹ 38,999.00";
                    break;
                case "Huawei P20 lite":
                    test = "₹ 20,999.00";
                    break;
            }
            return test;
        }
        
        /// <summary>
        /// Option source for GamePhone, named by string in its SelectStringEditorAttribute. The
        /// case labels of every gaming helper below must match these entries exactly.
        /// </summary>
        [PropertyHidden(true)]
        public String[] GamingPhones { get { return new string[] { "Asus ROG", "Razer Phone 2", "ZTE nubia Red Magic Mars" }; } }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Phones", 1)]
        [SelectStringEditorAttribute("GamingPhones", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public String GamePhone {
            get { return selectedGamePhone; }
            // GamePhone's setter mirrors the Phones setter for the gaming group: store the field,
            // recompute each dependent property, then announce them all. SetVideoQuality, SetWLAN
            // and SetSpeedValues write their option arrays and defaults directly. For an unlisted
            // name, the string helpers give null, ReleasedDate gets default(DateTime), AudioJack
            // and GPS get false, and the three void helpers leave their earlier values.
            set
            {
                selectedGamePhone = value;
                ReleasedDate = SetReleasedDate(value);
                BuildBody = SetBuildBody(value);
                Weight = SetWeight(value);
                DisplayType = SetDisplayType(value);
                Size = SetSize(value);
                Chipset = SetChipset(value);
                SetVideoQuality(value);
                AudioJack = SetAudioJack(value);
                Charging = SetCharging(value);
                SetWLAN(value);
                Protection = SetProtection(value);
                LoudSpeaker = SetLoudSpeaker(value);
                SetSpeedValues(value);
                GPS = SetGPS(value);
                PriceInDollar = SetPriceInDollar(value);
                OnPropertyChanged(nameof(ReleasedDate));
                OnPropertyChanged(nameof(BuildBody));
                OnPropertyChanged(nameof(Weight));
                OnPropertyChanged(nameof(DisplayType));
                OnPropertyChanged(nameof(Size));
                OnPropertyChanged(nameof(Chipset));
                OnPropertyChanged(nameof(VideoQuality));
                OnPropertyChanged(nameof(AudioJack));
                OnPropertyChanged(nameof(Charging));
                OnPropertyChanged(nameof(WLAN));
                OnPropertyChanged(nameof(Protection));
                OnPropertyChanged(nameof(LoudSpeaker));
                // The name announced is Speed, the property SetSpeedValues assigns. The
                // SpeedValues option array gets no notification.
                OnPropertyChanged(nameof(Speed));
                OnPropertyChanged(nameof(GPS));
                OnPropertyChanged(nameof(PriceInDollar));
            }
        }

        /// <summary>
        /// ReleasedDate is non-nullable, so a missing match shows up as DateTime.MinValue rather
        /// than null.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Released Date", 2)]
        public DateTime ReleasedDate { get; set; }

        private DateTime SetReleasedDate(String mobile)
        {
            // test starts as default(DateTime), which equals DateTime.MinValue. It keeps that
            // value when no case matches, including for a null name.
            DateTime test=new DateTime();
            switch (mobile)
            {
                case "Asus ROG":
                    test = new DateTime(2018, 10, 11);
                    break;
                case "Razer Phone 2":
                    test = new DateTime(2018, 10, 25);
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = new DateTime(2018, 12, 15);
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Build Body", 3)]
        public String BuildBody { get; set; }

        /// <summary>
        /// Two cases return the same text. An unlisted name gives null.
        /// </summary>
        private String SetBuildBody(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "Front glass (Gorilla Glass 6), back glass (Gorilla Glass 5) & aluminum frame";
                    break;
                case "Razer Phone 2":
                    test = "Front glass, aluminum body";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "Front glass, aluminum body";
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Weight", 4)]
        public String Weight { get; set; }

        private String SetWeight(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "200 gram";
                    break;
                case "Razer Phone 2":
                    test = "220 gram";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "193 gram";
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Display Type", 5)]
        public String DisplayType { get; set; }

        private String SetDisplayType(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "AMOLED capacitive touchscreen, 16M colors";
                    break;
                case "Razer Phone 2":
                    test = "IGZO IPS LCD capacitive touchscreen, 16M colors";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "LTPS IPS LCD capacitive touchscreen, 16M colors";
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Screen Size", 6)]
        public String Size { get; set; }

        /// <summary>
        /// The size is kept as display text with its unit. Equal values for two models are separate
        /// literals, not shared state.
        /// </summary>
        private String SetSize(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "6.0 inches";
                    break;
                case "Razer Phone 2":
                    test = "5.72 inches";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "6.0 inches";
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Chipset", 7)]
        public String Chipset { get; set; }

        private String SetChipset(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "Snapdragon 855";
                    break;
                case "Razer Phone 2":
                    test = "Snapdragon 900";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "Snapdragon 845";
                    break;
            }
            return test;
        }

        /// <summary>
        /// The dropdown lists the private VideoQualityValues array, named here by string.
        /// VideoQuality itself is an auto-property notified only by the GamePhone setter.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Video Quality", 8)]
        [SelectStringEditorAttribute("VideoQualityValues", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public String VideoQuality { get; set; }

        private String[] VideoQualityValues { get; set; }

        /// <summary>
        /// For the first gaming entry, index 3 is taken, so VideoQuality becomes "1080p@60fps". The
        /// second takes index 1, "2160p@60fps", and the third, with only two options, takes index
        /// 0. Each index must stay inside its own array.
        /// </summary>
        private void SetVideoQuality(String mobile)
        {
            switch (mobile)
            {
                case "Asus ROG":
                    VideoQualityValues = new string[] {"2160p@30fps","2160p@60fps","1080p@30fps","1080p@60fps","1080p@240fps"};
                    VideoQuality = VideoQualityValues[3];
                    break;
                case "Razer Phone 2":
                    VideoQualityValues = new string[] {"2160p@30fps","2160p@60fps","1080p@30fps","1080p@60fps","1080p@120fps","Stereo sound rec" };
                    VideoQuality = VideoQualityValues[1];
                    break;
                case "ZTE nubia Red Magic Mars":
                    VideoQualityValues = new String[] { "2160p@30fps", "1080p@30fps" };
                    VideoQuality = VideoQualityValues[0];
                    break;
            }
        }

        /// <summary>
        /// AudioJack is a plain Boolean, so false from SetAudioJack means either a listed model
        /// without the jack or an unlisted name, and the two cannot be told apart afterwards. GPS
        /// behaves the same way.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "3.5mm Audio Jack", 9)]
        public Boolean AudioJack { get; set; }

        /// <summary>
        /// test starts false, so the explicit false case and the no-match path give the same
        /// result.
        /// </summary>
        private Boolean SetAudioJack(String mobile)
        {
            Boolean test = false;
            switch (mobile)
            {
                case "Asus ROG":
                    test = true;
                    break;
                case "Razer Phone 2":
                    test = false;
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = true;
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Charging", 10)]
        public String Charging { get; set; }

        private String SetCharging(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "Fast battery charging 30W (Quick Charge 4+)";
                    break;
                case "Razer Phone 2":
                    test = "Fast battery charging 18W (Quick Charge 4+)";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "Fast battery charging 18W";
                    break;
            }
            return test;
        }

        /// <summary>
        /// The dropdown lists the private WLAN_Values array, named here by string, so the
        /// underscore name must stay in step with the property.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Wireless LAN", 11)]
        [SelectStringEditorAttribute("WLAN_Values", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public String WLAN { get; set; }
        
        private String[] WLAN_Values { get; set; }
        /// <summary>
        /// All three arrays have four elements. The first gaming entry takes index 3, making WLAN
        /// "Hotspot". The second takes index 1, "Dual-band", and the third takes index 0. An
        /// unlisted name leaves both WLAN and WLAN_Values unchanged.
        /// </summary>
        private void SetWLAN(String mobile)
        {
            switch (mobile)
            {
                case "Asus ROG":
                    WLAN_Values = new string[] {"Wi-Fi 802.11 a/b/g/n/ac/ad","Dual-band","Wi-Fi Direct","Hotspot" };
                    WLAN = WLAN_Values[3];
                    break;
                case "Razer Phone 2":
                    WLAN_Values = new string[] { "Wi-Fi 802.11 a/b/g/n/ac", "Dual-band", "Wi-Fi Direct", "Hotspot" };
                    WLAN = WLAN_Values[1];
                    break;
                case "ZTE nubia Red Magic Mars":
                    WLAN_Values = new string[] { "Wi-Fi 802.11 a/b/g/n/ac", "Dual-band", "Wi-Fi Direct", "Hotspot" };
                    WLAN = WLAN_Values[0];
                    break;
            }
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Protection", 12)]
        public String Protection { get; set; }

        private String SetProtection(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "Corning Gorilla Glass 6";
                    break;
                case "Razer Phone 2":
                    test = "Corning Gorilla Glass 5, oleophobic coating";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "Dinorex T2X-1 scratch/shock resistant glass";
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "LoudSpeaker", 13)]
        public String LoudSpeaker { get; set; }

        /// <summary>
        /// Every listed model gets a non-null description, and only an unlisted name yields null.
        /// </summary>
        private String SetLoudSpeaker(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "Yes with stereo speakers";
                    break;
                case "Razer Phone 2":
                    test = "Yes with Dolby Atmos stereo speakers (THX-certified amplifiers)";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "Yes";
                    break;
            }
            return test;
        }

        /// <summary>
        /// The property's name is Speed but its option source is SpeedValues, and the helper that
        /// fills both is SetSpeedValues.
        /// </summary>
        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Network Speed", 14)]
        [SelectStringEditorAttribute("SpeedValues", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string Speed { get; set; }

        private string[] SpeedValues { get; set; }
        /// <summary>
        /// Each array has two entries, so the indexes used, 0 and 1, are always in range. The
        /// second gaming entry defaults to its second element and the others to their first.
        /// </summary>
        private void SetSpeedValues(String mobile)
        {
            switch (mobile)
            {
                case "Asus ROG":
                    SpeedValues = new String[] { "HSPA 42.2 Mbps", "LTE-A (5CA) Cat18 1200/150 Mbps" };
                    Speed = SpeedValues[0];
                    break;
                case "Razer Phone 2":
                    SpeedValues = new String[] { "HSPA 5.76 Mbps", "LTE-A (5CA) Cat18 150 Mbps" };
                    Speed = SpeedValues[1];
                    break;
                case "ZTE nubia Red Magic Mars":
                    SpeedValues = new String[] { "HSPA 42.2 Mbps", "LTE-A (5CA) Cat18 1200 Mbps" };
                    Speed = SpeedValues[0];
                    break;
            }
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Global Positioning System", 15)]
        public Boolean GPS { get; set; }

        /// <summary>
        /// Starting from false means an unlisted name and a listed model without GPS both end as
        /// false.
        /// </summary>
        private Boolean SetGPS(String mobile)
        {
            Boolean test  = false;
            switch (mobile)
            {
                case "Asus ROG":
                    test = true;
                    break;
                case "Razer Phone 2":
                    test = false;
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = true;
                    break;
            }
            return test;
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Gaming Phones" }, "Price In Dollar", 16)]
        public String PriceInDollar { get; set; }

        /// <summary>
        /// The dollar amount is returned as formatted text with symbol and decimals, like Price in
        /// the first group.
        /// </summary>
        private String SetPriceInDollar(String mobile)
        {
            String test = null;
            switch (mobile)
            {
                case "Asus ROG":
                    test = "$899.99";
                    break;
                case "Razer Phone 2":
                    test = "$499.99";
                    break;
                case "ZTE nubia Red Magic Mars":
                    test = "$409.00";
                    break;
            }
            return test;
        }

        /// <summary>
        /// Option source for MobilePhones. The case labels in SetCompany must match these strings
        /// exactly.
        /// </summary>
        [PropertyHidden(true)]
        public String[] Mobiles { get { return new string[] { "Galaxy M40", "Note 7 Pro", "Iphone 6x" }; } }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Mobile Company" }, "Cell Phone", 1)]
        [SelectStringEditorAttribute("Mobiles", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public String MobilePhones {
            get { return mobile; }
            // The setter has only one dependent value: Company is looked up and announced right
            // after the field is stored. MobilePhones itself raises no notification.
            set {
                mobile = value;
                Company = SetCompany(value);
                OnPropertyChanged(nameof(Company));
                }
        }

        [DataMember]
        [PropertyClassificationAttribute(new string[] { "Mobile Company" }, "Company", 2)]
        public String Company { get; set; }

        /// <summary>
        /// The parameter hides the field mobile here. The field has just been set to the same
        /// value, so either would give the same answer. An unlisted name, or null, leaves Company
        /// null.
        /// </summary>
        private String SetCompany(String mobile)
        {
            string test = null;
            switch (mobile)
            {
                case "Galaxy M40":
                    test = "Samsung";
                    break;
                case "Note 7 Pro":
                    // The result is a single display string that may join several names with a
                    // slash. Nothing here splits it.
                    test = "Redmi/Oneplus";
                    break;
                case "Iphone 6x":
                    test = "Apple";
                    break;
            }
            return test;
        }

        /// <summary>
        /// Every notification in this class reaches subscribers through this event via
        /// OnPropertyChanged.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional Invoke makes raising with no subscribers a no-op. Calling without
        /// an argument passes null, which under the INotifyPropertyChanged convention signals that
        /// all properties may have changed. Every call in this class passes a nameof name instead.
        /// Because the method is protected virtual, a subclass can override it to see every
        /// notification.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
