namespace RalroRel.Utilities
{
    /// <summary>
    /// The authentication parameters a request may carry, which UserContextUtilities turns into a user
    /// context: an AuthId, the guest account, a session id, a user id and password, or a JWT token.
    /// </summary>
    public class AuthParams
    {
        public string AuthId { get; set; }

        public string GuestAccount { get; set; }

        public string SessionID { get; set; }

        public string UserId { get; set; }

        public string Password { get; set; }

        public string JWTToken { get; set; }
    }
}
