namespace Common.Net
{
    /// <summary>Outcome of a sign-in. Login is the name the client's start code uses for a successful one.</summary>
    public enum AuthResult
    {
        Success = 0,
        Login = Success,
        OldClient = 2,
        ConnectionFailure = 3,
    }
}
