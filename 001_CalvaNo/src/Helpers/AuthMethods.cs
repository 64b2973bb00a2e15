namespace CalvaNo.Helpers
{
    /// <summary>
    /// how the member signs in (Member.AuthMethod, SignInParams.AuthMethod)
    /// </summary>
    public enum AuthMethods
    {
        Email = 0,
        Apple = 1,
        Google = 2,
        Facebook = 3
    }
}
