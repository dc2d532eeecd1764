namespace MOT.Communication
{
    /// <summary>
    /// Server codes of a failed login, as CommunicationException.Code carries them.
    /// LOGIN_INVALID_PASSWORD is the access-denied code that SwitchUser and SwitchProfile also read
    /// (2009); the server stand-in answers a login with the other two codes.
    /// </summary>
    public static class ErrorCodes
    {
        public const int LOGIN_INVALID_PASSWORD = 2009;
        public const int LOGIN_TAN_STEP_NEEDED = 2010;
        public const int LOGIN_VALIDATION_EXCEPTION = 2011;
    }
}
