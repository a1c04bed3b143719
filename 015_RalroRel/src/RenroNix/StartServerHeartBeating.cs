/*
 * System-boot step that starts a background thread. In an endless loop, the thread writes the
 * current time into last_checkin_time of the server row whose entity_name matches this server's
 * name, then sleeps for the configured interval.
 */
using System.Threading;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace RenroNix;

public class StartServerHeartBeating : IBootInitializable, IInializableOrder
{
  public void Initialize()
  {
    AbstractUserContext userContext = UserContextHolder.GetCurrent();
    // The server name and interval are read once here, so later settings changes do not reach the
    // running loop.
    new Thread((ThreadStart) (() => this.DoHeartBeat(userContext, Settings.GetSettings().ServerName, Settings.GetSettings().ServerHeartBeatIntervalInSeconds)))
    {
      IsBackground = true
    }.Start();
  }

  private void DoHeartBeat(
    AbstractUserContext userContext,
    string serverName,
    int intervalInSeconds)
  {
    // A zero or negative interval falls back to 2 seconds, so 0 gives a 2000 ms sleep.
    intervalInSeconds = intervalInSeconds > 0 ? intervalInSeconds : 2;
    DynamicORM orm = new DynamicORM();
    while (true)
    {
      try
      {
        orm.RunUpdateQuery(new UpdateStatement("server", new FieldSetValue[1]
        {
          new FieldSetValue("last_checkin_time", (object) DateUtilities.Now())
        }, new WhereCondition[1]
        {
          new FieldWhereCondition("entity_name", QueryMatchType.Equals, (object) serverName)
        }));
      }
      catch (System.Exception ex)
      {
        // A failed update is logged and the loop keeps going, with the next attempt after the
        // usual sleep.
        this.log.Error(ex, "Error updating last_checkin_time");
      }
      Thread.Sleep(intervalInSeconds * 1000);
    }
  }

  private Log log = new Log("BootInitialization");

  public int Ordinal => 540;

  public InitializableHost[] Environments => new InitializableHost[1];

  public InitializablePhase Phase => InitializablePhase.SystemBoot;

  public string Name => "Start Server Heart Beating";
}
