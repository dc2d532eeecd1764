namespace MOT
{
    /// <summary>
    /// Report template types (MReportTemplate.ReportType) that the core factories give their own
    /// screens. The codes are the server's; these values are what the server stand-in must send.
    /// </summary>
    public static class ReportType
    {
        public const int RT_NORMAL = 10;
        public const int RT_CHOICE_2010 = 2010;
        public const int RT_META_2022 = 2022;
    }
}
