/*
 * Holds converter settings stored through ORM fields for an element registration: a caching mode,
 * a cache duration and a category. Setting CacheType also raises a change for ShowCacheTimeSpan,
 * so the duration is only relevant while the mode is non-zero. Saving clears the static
 * extensionCache on RunConverterInputMapping.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;

namespace TorveNor.Design.Flow
{
    [ExtensionForType(typeof(ElementRegistration))]
    [Writable]
    public class ConverterFlowExtensionData : AbstractEntityExtensionData, System.ComponentModel.INotifyPropertyChanged
    {
        [ORMField]
        [WritableValue]
        private CachingType cacheType = default;
        [ORMField]
        [WritableValue]
        private long _cacheTimeSpan = (long)TimeSpan.FromMinutes(5).TotalMilliseconds;
        [PropertyClassification(1, "Cache Outcomes", "Outcomes")]
        public CachingType CacheType
        {
            get
            {
                return this.cacheType;
            }
            set
            {
                this.cacheType = value;
                OnPropertyChanged(nameof(CacheType));
                OnPropertyChanged(nameof(ShowCacheTimeSpan));
            }
        }

        public bool ShowCacheTimeSpan
        {
            get
            {
                // Zero is the enum's default value, and also the value cacheType starts with.
                return this.CacheType != 0;
            }
        }
        [PropertyClassification(2, "Cache Timespan", "Outcomes")]
        [PropertyHiddenByValue(nameof(ShowCacheTimeSpan), false, true)]
        public TimeSpan CacheTimeSpan
        {
            get
            {
                // Values under 100 ms, including 0 from an unset field, are replaced with 300000
                // and written back to the field, so a stored 50 reads as five minutes.
                if (_cacheTimeSpan < 100)
                {
                    _cacheTimeSpan = (long)TimeSpan.FromMinutes(5).TotalMilliseconds;
                }
                return TimeSpan.FromMilliseconds(_cacheTimeSpan);
            }
            set
            {
                // The cast truncates fractional milliseconds, and nothing is checked here; a value
                // under 100 is only corrected on the next read.
                _cacheTimeSpan = (long)value.TotalMilliseconds;
            }
        }
        [ORMField]
        [WritableValue]
        private string category;

        [PropertyClassification(1, "Category", "Converter Setup")]
        public string Category
        {
            get
            {
                return this.category;
            }
            set
            {
                // Unlike CacheType, changing the category raises no PropertyChanged event.
                this.category = value;
            }
        }

        public override bool IsUserSettable => false;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public override void AfterSave()
        {
            base.AfterSave();
            
            RunConverterInputMapping.extensionCache.Clear();
        }
    }
}
