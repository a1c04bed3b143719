namespace RalroRel.Models
{
    /// <summary>
    /// Request model for a pick accounts action: the emails of the picked accounts, comma separated.
    /// </summary>
    public class PickAccountModel
    {
        public string EntityId { get; set; }
        public string ActionUniqueName { get; set; }
        public string GetAllListAccounts { get; set; }
    }
}
