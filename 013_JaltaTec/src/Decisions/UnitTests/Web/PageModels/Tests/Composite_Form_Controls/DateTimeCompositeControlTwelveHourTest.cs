/*
 * Reruns every inherited date/time picker test in twelve-hour format. It switches the portal-wide
 * time format setting for the whole fixture and restores it afterwards.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls 
{
    [TestFixture]
    [FrameworkUnitTestCategory("Simple Form Controls")]
    public class DateTimeCompositeControlTwelveHourTest:DateTimePickerCompositeControlTest
    {
        private PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
        private TimeFormats defaultTimeFormat;
        public override TimeFormats TimeFormat => TimeFormats.Use12HourFormat;

        public override string dateTimeText {
            // These are the base digits plus an AM suffix, so 10 AM still gives the 10:20:45 that
            // the base test expects.
            get => "11112012102045AM";
            
        }
        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();
            // The old format must be saved before it is overwritten, because TearDown writes
            // defaultTimeFormat back.
            defaultTimeFormat = portalSettings.TimeFormat;
            portalSettings.TimeFormat = TimeFormats.Use12HourFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            portalSettings.TimeFormat = defaultTimeFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

    }
}
