namespace Com.Brimedor.Config
{
    /// <summary>
    /// Constants of the services. The RalriliaSMP addresses and account are read from the settings
    /// ("RalriliaSMP:*"), which Program.cs hands over in <see cref="Configuration"/>.
    /// </summary>
    public static class _Constant
    {
        public static IConfiguration Configuration { get; set; }

        // Annotations
        public const string AnnotationStorage = "Files/annotations/";
        public const string Annotation_Does_Not_Exist = "L'annotation n'existe pas.";
        public const string AnnotationItem_Does_Not_Exist = "L'élément d'annotation n'existe pas.";

        // RalriliaSMP
        public static string RalriliaSMP_BaseURL => Configuration["RalriliaSMP:BaseUrl"];
        public static string RalriliaSMP_LoginEndpoint => Configuration["RalriliaSMP:LoginEndpoint"];
        public static string RalriliaSMP_Email => Configuration["RalriliaSMP:Email"];
        public static string RalriliaSMP_Email_Password => Configuration["RalriliaSMP:Password"];
        public static string RalriliaSMP_Login_AuthTokenHeaderName => Configuration["RalriliaSMP:AuthTokenHeaderName"];
        public static string RalriliaSMP_GetSubscriptionsEndpoint => Configuration["RalriliaSMP:GetSubscriptionsEndpoint"];
        public static string RalriliaSMP_WhitelistAccountEndpoint => Configuration["RalriliaSMP:WhitelistAccountEndpoint"];
    }
}
