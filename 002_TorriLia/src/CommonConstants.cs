/*
 * Holds compile-time string constants: two names, a web address, a help file name and a help page
 * name. Because they are const, their values are copied into every assembly that uses them, so
 * changing one means rebuilding those assemblies.
 */
namespace TorriLia
{
    public static class APP_STRING
    {
        public const string SERVICE_NAME = "dorvira";
        public const string SEARCH_WINDOW_NAME = "galviro_search_Window";

        //---問い合わせサイトのURL
		public const string WEB_ADDRESS = "http://www.support-site.example/search/index.html";
	}

    public static class CONST_HELP
    {
        //ヘルプファイル名称
        public const string HELP_FILE_NAME = "galviro.chm";


        //ヘルプページリスト
        public const string HELP_KEYWORD_SEARCH_WINDOW_LIST = "SearchWindow.htm";


    }

}
