namespace TalsaRia
{
    /// <summary>
    /// ドライブの状態を示す列挙型です。
    /// </summary>
    public enum DRIVE_STATUS : byte
    {
        /// <summary>
        /// 初期状態を示します。
        /// </summary>
        INIT = 0,

        /// <summary>
        /// ロード中を示します。
        /// </summary>
        LOAD,

        /// <summary>
        /// 索引作成中を示します。
        /// </summary>
        INDEX,

        /// <summary>
        /// 検索可能状態を示します。
        /// </summary>
        READY,

        /// <summary>
        /// 検索対象外状態を示します。
        /// </summary>
        IGNORE_DRIVE = 82,

        /// <summary>
        /// エラーを示します。
        /// </summary>
        ERROR = 153
    }

    /// <summary>
    /// Values follow declaration order from FILENAME = 0, so inserting or reordering members
    /// renumbers the later ones.
    /// </summary>
    public enum SEARCH_SORT_COLUMN_TYPE
    {
        /// <summary>
        /// ファイル名で並び替えます。
        /// </summary>
        FILENAME = 0,

        /// <summary>
        /// 親フォルダで並び替えます。
        /// </summary>
        PARENT_FOLDER,

        /// <summary>
        /// 容量で並び替えます。
        /// </summary>
        SIZE,

        /// <summary>
        /// 更新日時で並び替えます。
        /// </summary>
        TIME,

        /// <summary>
        /// 属性で並び替えます。
        /// </summary>
        ATTRIBUTE
    }

    /// <summary>
    /// No explicit values: LOW is 0 and is what an unset field of this type holds.
    /// </summary>
    public enum PROC_PERFORMANCE_TYPE
    {
        LOW,
        MIDDLE,
        HIGH
    }

    public enum FILE_TYPE
    {
        /// <summary>
        /// フォルダを示します。
        /// </summary>
        FOLDER,

        /// <summary>
        /// ファイルを示します。
        /// </summary>
        FILE,

        /// <summary>
        /// 不明な種類を示します。
        /// </summary>
        UNKNOWN
    }

    /// <summary>
    /// INIT is 0, so a default-initialized status reads as not yet checked.
    /// </summary>
    public enum UPDATE_CHECK_STATUS
    {
        /// <summary>
        /// 更新チェック前を示します。
        /// </summary>
        INIT,

        /// <summary>
        /// 更新チェック完了を示します。
        /// </summary>
        SUCCESS,

        /// <summary>
        /// 更新チェックエラーを示します。
        /// </summary>
        ERROR
    }

    /// <summary>
    /// ALLOW is 0, so an unset field of this type defaults to allowing new drives rather than
    /// showing the dialog.
    /// </summary>
    public enum NEW_DRIVE_PERMISSION_TYPE
    {
        ALLOW,
        DENY,
        SHOW_DIALOG
    }

    /// <summary>
    /// 全ドライブ共通の索引作成工程を示す列挙型です。
    /// </summary>
    public enum CREATE_DATA_PROGRESS
    {
        /// <summary>
        /// ソートリスト作成を示します。
        /// </summary>
        SORT_LIST
    }
}
