/*
 * Business-rule exception for a missing action, carrying a reason message and an optional inner
 * exception.
 */
using System;



namespace TorveNor.ServiceLayer.Actions.Common
{
  public class ActionNotFoundException : BusinessRuleException
  {
    public ActionNotFoundException(string reason) : base(reason)
    { }

    public ActionNotFoundException(string reason, Exception innerException) : base(reason, innerException)
    { }
  }

}
