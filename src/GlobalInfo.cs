/*
 * Global settings hold, as mutable static strings, the values read from the settings file, and
 * every form reads them. Each starts as an empty string until the file is loaded, so a form built
 * before loading shows empty text. The tests show the file's lowercase keys (for example
 * form_main) landing here, and that an appVer mismatch resets the fields to defaults, leaving
 * AppVer "1.0.0" and Set_password empty.
 */
namespace UsbStealth
{
    // 設定ファイル(SetStealth.cfg)から読み込んだ値
    public static class GlobalInfo
    {
        /// <summary>
        /// Compared against the running version; any other stored value makes the loader rewrite
        /// defaults rather than keep the file's values.
        /// </summary>
        public static string AppVer = "";
        public static string Usb_pid = "";
        public static string SrgsPID = "";
        public static string Password_Miss = "";
        public static string Set_password = "";
        public static string Set_exclude_file_and_filder = "";
        public static string Sharedfolder = "";
        public static string User_Password = "";
        public static string Admin_Password = "";
        public static string User_Password_Value = "";
        public static string Admin_Password_Value = "";
        public static string Title = "";
        public static string Help_url = "";
        public static string Form_password_check = "";
        public static string Label_password = "";
        /// <summary>
        /// Used as the main window's title.
        /// </summary>
        public static string Form_main = "";
        public static string Label_target_driver = "";
        public static string Button_ok = "";
        public static string Button_exit = "";
        public static string Button_password = "";
        public static string Button_setting = "";
        public static string Form_password_set = "";
        public static string Form_setting_set = "";
        public static string Chk_All_On_OFF = "";
        public static string Button_up = "";
        public static string Button_cancel = "";
        public static string Msg001 = "";
        public static string Msg002 = "";
        public static string Msg003 = "";
        public static string Msg004 = "";
    }
}
