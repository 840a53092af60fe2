namespace Fb2Library.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(global::StringTable.GetString(2004138617), typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddInsOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138661), resourceCulture);
            }
        }
        
        internal static string App_UnhandledExceptionDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138638), resourceCulture);
            }
        }
        
        internal static string App_UnhandledExceptionDialogContinueButton {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138740), resourceCulture);
            }
        }
        
        internal static string App_UnhandledExceptionDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138277), resourceCulture);
            }
        }
        
        internal static string App_UnhandledExceptionDialogQuitButton {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138250), resourceCulture);
            }
        }
        
        internal static string AuthorFirstNameElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138367), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_MakeSynonymDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138404), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_MakeSynonymHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138471), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_MergeAndMakeSynonymDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138461), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_MergeAndMakeSynonymHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138084), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_MergeAuthorsDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138146), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_MergeAuthorsHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138210), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolution_SaveAsCopyHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004138201), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolutionDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141854), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_ConflictResolutionDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141899), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_LoadPhotoErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141959), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_LoadPhotoErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142058), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_MakeSynonymTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142032), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_OpenPhotoDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141625), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_SaveChangesDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141679), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_SaveChangesDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141649), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_SaveChangesTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141698), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_SavePhotoCommandDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141803), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_UpdateSourceFilesContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141784), resourceCulture);
            }
        }
        
        internal static string AuthorInfoView_UpdateSourceFilesHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141322), resourceCulture);
            }
        }
        
        internal static string AuthorLastNameElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141439), resourceCulture);
            }
        }
        
        internal static string AuthorMiddleNameElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141479), resourceCulture);
            }
        }
        
        internal static string AuthorNickNameElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141453), resourceCulture);
            }
        }
        
        internal static string BookCollection_LocalCollection {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004218392), resourceCulture);
            }
        }
        
        internal static string BookIdElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141557), resourceCulture);
            }
        }
        
        internal static string BookInfoView_LoadCoverpageImageErrorDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141525), resourceCulture);
            }
        }
        
        internal static string BookInfoView_LoadCoverpageImageErrorDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141069), resourceCulture);
            }
        }
        
        internal static string BookInfoView_SaveChangesDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141124), resourceCulture);
            }
        }
        
        internal static string BookInfoView_SaveChangesDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141224), resourceCulture);
            }
        }
        
        internal static string BookInfoView_SaveCoverPageCommandDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141215), resourceCulture);
            }
        }
        
        internal static string BookInfoView_UpdateSourceFilesDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141258), resourceCulture);
            }
        }
        
        internal static string BookInfoView_UpdateSourceFilesDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140856), resourceCulture);
            }
        }
        
        internal static string BookListControl_DownloadBookCommandPlural {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195696), resourceCulture);
            }
        }
        
        internal static string BookListControl_DownloadBookCommandSingular {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195586), resourceCulture);
            }
        }
        
        internal static string BookListControl_EditBookInfoCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140905), resourceCulture);
            }
        }
        
        internal static string BookListControl_MarkAsFavoritePlural {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004196063), resourceCulture);
            }
        }
        
        internal static string BookListControl_MarkAsFavoriteSingular {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004196074), resourceCulture);
            }
        }
        
        internal static string BookListControl_MarkAsReadPlural {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195955), resourceCulture);
            }
        }
        
        internal static string BookListControl_MarkAsReadSingular {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195850), resourceCulture);
            }
        }
        
        internal static string BookListControl_MarkToReadPlural {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195971), resourceCulture);
            }
        }
        
        internal static string BookListControl_MarkToReadSingular {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195930), resourceCulture);
            }
        }
        
        internal static string BookListControl_OpenBookUrlCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140895), resourceCulture);
            }
        }
        
        internal static string BookListControl_RatingMenuCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140932), resourceCulture);
            }
        }
        
        internal static string BookListControl_ReadBookCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141036), resourceCulture);
            }
        }
        
        internal static string BookListControl_RemoveBookCommandPlural {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195378), resourceCulture);
            }
        }
        
        internal static string BookListControl_RemoveBookCommandSingular {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195778), resourceCulture);
            }
        }
        
        internal static string BookListControl_SaveToDiskCommandPlural {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195728), resourceCulture);
            }
        }
        
        internal static string BookListControl_SaveToDiskCommandSingular {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004195744), resourceCulture);
            }
        }
        
        internal static string BookListControl_ShowInExplorerCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004141014), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_EditAuthorInfoCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140602), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MarkAuthorAsSynonym {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140641), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MarkAuthorAsSynonymButtonText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140630), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MarkAuthorAsSynonymCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140677), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MarkAuthorAsSynonymConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140789), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MarkAuthorAsSynonymConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140329), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorsButtonText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140396), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorsCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140368), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorsConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140473), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorsConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140530), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorsErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140078), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorsErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140048), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_MergeAuthorWith {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140101), resourceCulture);
            }
        }
        
        internal static string BooksByAuthors_RemoveAuthorCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140206), resourceCulture);
            }
        }
        
        internal static string BooksBySeries_RemoveBookSerieCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140183), resourceCulture);
            }
        }
        
        internal static string BookTitleElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140282), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_AnnotationParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004140249), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_AuthorsParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143893), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_BookTitleParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143938), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_CoverpageParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144049), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_DocAuthorsParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144108), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_DocIDParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144088), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_Exists {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143627), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_FileDateParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143721), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_FileFormatParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143783), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_FileNameParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143763), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_FileSizeParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143809), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_FileUriParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143423), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_GenresParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143468), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_Missing {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143452), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_SequenceNumberParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143547), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_SequenceParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143603), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_TranslatorsParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143137), resourceCulture);
            }
        }
        
        internal static string BriefBookInfoControl_VersionParagraphTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143130), resourceCulture);
            }
        }
        
        internal static string BusyIndicatorText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143179), resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004123761), resourceCulture);
            }
        }
        
        internal static string ClearSorting {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143267), resourceCulture);
            }
        }
        
        internal static string Close {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004221546), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_ConnectButton {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143294), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_OpenDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143332), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_OpenErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143304), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_OpenErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142909), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_SaveAsDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142945), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_SaveSettingsErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142931), resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_SaveSettingsErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142988), resourceCulture);
            }
        }
        
        internal static string ContentTypeOptionPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004143096), resourceCulture);
            }
        }
        
        internal static string ContentTypeOptionPage_DoNothing {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142625), resourceCulture);
            }
        }
        
        internal static string ContentTypeOptionPage_EditWith {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142603), resourceCulture);
            }
        }
        
        internal static string ContentTypeOptionPage_OpenWith {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142708), resourceCulture);
            }
        }
        
        internal static string ContentTypeOptionPage_OpenWithInternalViewer {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142673), resourceCulture);
            }
        }
        
        internal static string CreateBookMetadataCommand_TaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142732), resourceCulture);
            }
        }
        
        internal static string CreateDbDialog_CreateButtonText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142837), resourceCulture);
            }
        }
        
        internal static string CreateDbDialog_EditNamingPatternLabelText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142815), resourceCulture);
            }
        }
        
        internal static string CreateDbDialog_FolderBrowserDialogDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142351), resourceCulture);
            }
        }
        
        internal static string CreateDbDialog_OnlineCatalogErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142459), resourceCulture);
            }
        }
        
        internal static string CreateDbDialog_OnlineCatalogErrorText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142509), resourceCulture);
            }
        }
        
        internal static string CreateDbDialog_OpenFileDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142481), resourceCulture);
            }
        }
        
        internal static string DontShowThisMessageAgain {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142534), resourceCulture);
            }
        }
        
        internal static string DownloadStatusDialog_DetailsButtonContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142553), resourceCulture);
            }
        }
        
        internal static string ExportOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142089), resourceCulture);
            }
        }
        
        internal static string ExportOptionsPage_PatternLabelText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142194), resourceCulture);
            }
        }
        
        internal static string ExternalToolsOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142171), resourceCulture);
            }
        }
        
        internal static string ExternalToolsOptionsPage_RemoveMenuEntryDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142223), resourceCulture);
            }
        }
        
        internal static string ExternalToolsOptionsPage_RemoveMenuEntryDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004142275), resourceCulture);
            }
        }
        
        internal static string Fb2FormatOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145926), resourceCulture);
            }
        }
        
        internal static string Fb2Reader_BookOpenErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146030), resourceCulture);
            }
        }
        
        internal static string Fb2Reader_EmptyBookTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145994), resourceCulture);
            }
        }
        
        internal static string Fb2Reader_PageMode {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146093), resourceCulture);
            }
        }
        
        internal static string Fb2Reader_ScrollMode {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146050), resourceCulture);
            }
        }
        
        internal static string Fb2Reader_TwoPageMode {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146073), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_BaseStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146173), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_BookTitleStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145698), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145684), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_CodeStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145788), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_EpigraphStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145829), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_LineIndentIndent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145814), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_LineIndentNone {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145914), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_LineIndentOutdent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145440), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_ParagraphStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145429), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_QuoteStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145479), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_StanzaStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145581), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_SubTitleStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145552), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_TextAlignmentCenter {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145605), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_TextAlignmentJustify {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145204), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_TextAlignmentLeft {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145252), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_TextAlignmentRight {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145225), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_TextAuthorStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145339), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_TitleStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145386), resourceCulture);
            }
        }
        
        internal static string Fb2ReaderOptionsPage_VerseStyleName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145360), resourceCulture);
            }
        }
        
        internal static string FileSystemExport_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144902), resourceCulture);
            }
        }
        
        internal static string FirstAuthorAbbrElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144997), resourceCulture);
            }
        }
        
        internal static string FirstAuthorFirstNameCharElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144970), resourceCulture);
            }
        }
        
        internal static string FirstAuthorLastNameCharElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145080), resourceCulture);
            }
        }
        
        internal static string FirstAuthorMiddleNameCharElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004145129), resourceCulture);
            }
        }
        
        internal static string FirstAuthorNickNameCharElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144676), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144661), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ColorChemeBlack {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144767), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ColorSchemeBlue {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144804), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ColorSchemeSilver {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144781), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ColorSchemeVista {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144880), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ColorSchemeWindows7 {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144422), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_DefaultLanguage {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144395), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ImageHorizonalAnchorLeft {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144496), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_ImageHorizonalAnchorRight {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144558), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_TextFormattingModeDisplay {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144541), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_TextFormattingModeIdeal {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144584), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_TextRenderingModeAliased {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144185), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_TextRenderingModeAuto {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144247), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_TextRenderingModeClearType {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144294), resourceCulture);
            }
        }
        
        internal static string GeneralOptionsPage_TextRenderingModeGrayscale {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144274), resourceCulture);
            }
        }
        
        internal static string GenreDescriptionElement_EnglishDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004144334), resourceCulture);
            }
        }
        
        internal static string GenreDescriptionElement_RussianDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148031), resourceCulture);
            }
        }
        
        internal static string GenreNameElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148076), resourceCulture);
            }
        }
        
        internal static string GoOfflineModeCommand_ConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148043), resourceCulture);
            }
        }
        
        internal static string GoOfflineModeCommand_ConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148154), resourceCulture);
            }
        }
        
        internal static string GroupByThisColumn {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148204), resourceCulture);
            }
        }
        
        internal static string ImportDialog_ImportButtonText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148164), resourceCulture);
            }
        }
        
        internal static string ImportDialog_OpenFileDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147744), resourceCulture);
            }
        }
        
        internal static string ImportDialog_SelectFolderDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147723), resourceCulture);
            }
        }
        
        internal static string ImportExportOptionsPage_BadPathLabel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147838), resourceCulture);
            }
        }
        
        internal static string ImportExportOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147877), resourceCulture);
            }
        }
        
        internal static string ImportExportOptionsPage_DupesPathLabel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147848), resourceCulture);
            }
        }
        
        internal static string ImportExportOptionsPage_OldPathLabel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147965), resourceCulture);
            }
        }
        
        internal static string ImportExportOptionsPage_SourcePathLabel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147488), resourceCulture);
            }
        }
        
        internal static string ImportExportOptionsPage_TempPathLabel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147474), resourceCulture);
            }
        }
        
        internal static string ImportTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147526), resourceCulture);
            }
        }
        
        internal static string ImportView_AddBookWithNewIdCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147539), resourceCulture);
            }
        }
        
        internal static string ImportView_AddFileDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147640), resourceCulture);
            }
        }
        
        internal static string ImportView_CancelPendingOperation_ConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147684), resourceCulture);
            }
        }
        
        internal static string ImportView_CancelPendingOperation_ConfirmationText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147675), resourceCulture);
            }
        }
        
        internal static string ImportView_ClearFileListConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147216), resourceCulture);
            }
        }
        
        internal static string ImportView_ClearFileListConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147278), resourceCulture);
            }
        }
        
        internal static string ImportView_ClearProcessLogCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147391), resourceCulture);
            }
        }
        
        internal static string ImportView_ClearProcessLogConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147431), resourceCulture);
            }
        }
        
        internal static string ImportView_ClearProcessLogConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147411), resourceCulture);
            }
        }
        
        internal static string ImportView_CollectFileEntriesTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146958), resourceCulture);
            }
        }
        
        internal static string ImportView_CreateBookMetadataCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147058), resourceCulture);
            }
        }
        
        internal static string ImportView_CreateNewItemsCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147033), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFileCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147072), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFileConfirmation {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147177), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFileHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004147163), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFilesConfirmation {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146691), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFilesErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146802), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFilesErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146853), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFilesHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146839), resourceCulture);
            }
        }
        
        internal static string ImportView_DeleteSourceFilesTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146940), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_Added {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118879), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_ArchiveError {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118770), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_DatabaseError {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118745), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_Duplicate {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004119013), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_DuplicateIDsDiffer {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118590), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_DuplicateNewer {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118618), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_DuplicateOlder {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118989), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_DuplicateTitleDiffer {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118639), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_FilteredOut {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118399), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_NeedDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118285), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_ParsingError {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118671), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_ReadyToProcess {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118890), resourceCulture);
            }
        }
        
        internal static string ImportView_ImportStatus_Updated {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004118971), resourceCulture);
            }
        }
        
        internal static string ImportView_MoveAllSourcesCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146467), resourceCulture);
            }
        }
        
        internal static string ImportView_MoveSourceBookCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146442), resourceCulture);
            }
        }
        
        internal static string ImportView_OpenLibraryBookCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146549), resourceCulture);
            }
        }
        
        internal static string ImportView_OpenSourceBookCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146525), resourceCulture);
            }
        }
        
        internal static string ImportView_RemoveFromListCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146564), resourceCulture);
            }
        }
        
        internal static string ImportView_RemoveProcessedItemsConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146671), resourceCulture);
            }
        }
        
        internal static string ImportView_RemoveProcessedItemsConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146212), resourceCulture);
            }
        }
        
        internal static string ImportView_ReplaceItemsCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146204), resourceCulture);
            }
        }
        
        internal static string ImportView_ReprocessItemsCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146297), resourceCulture);
            }
        }
        
        internal static string ImportView_SaveProcessLogCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146336), resourceCulture);
            }
        }
        
        internal static string ImportView_SaveProcessLogDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146315), resourceCulture);
            }
        }
        
        internal static string ImportView_ShowSourceInExplorerCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004146430), resourceCulture);
            }
        }
        
        internal static string ImportViewCommands_RemoveFromFileListCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150051), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderCustom {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004119809), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderFavorites {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120504), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderHaveRead {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120355), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderLastImport {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120055), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderLastMonth {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120157), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderLastWeek {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120070), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderLastYear {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120305), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderLibrary {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120712), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderNewBooks {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120568), resourceCulture);
            }
        }
        
        internal static string LibraryBrowser_FolderToRead {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004120434), resourceCulture);
            }
        }
        
        internal static string LogoutUserCommand_ConfirmationContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150046), resourceCulture);
            }
        }
        
        internal static string LogoutUserCommand_ConfirmationHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150082), resourceCulture);
            }
        }
        
        internal static string LuceneSearchCatalog_IndexerTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150185), resourceCulture);
            }
        }
        
        internal static string MainWindow_CreateFullTextIndex {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150175), resourceCulture);
            }
        }
        
        internal static string MainWindow_CreateFullTextIndexDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150264), resourceCulture);
            }
        }
        
        internal static string MainWindow_CredentialDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149800), resourceCulture);
            }
        }
        
        internal static string MainWindow_CredentialDialogMainInstruction {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149777), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseConnectingErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149838), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseConnectingErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149950), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149985), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseErrorMissedDatabaseId {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149962), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseOpenError {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149565), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseOpenErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149528), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseOpenErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149582), resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseOpenFileError {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149687), resourceCulture);
            }
        }
        
        internal static string MainWindow_ErrorCreateDatabaseIdContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149662), resourceCulture);
            }
        }
        
        internal static string MainWindow_ErrorCreateDatabaseIdHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149696), resourceCulture);
            }
        }
        
        internal static string MainWindow_ImportLogOpenErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149301), resourceCulture);
            }
        }
        
        internal static string MainWindow_ImportLogOpenErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149272), resourceCulture);
            }
        }
        
        internal static string MainWindow_MissedDatabaseIdDescription {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149326), resourceCulture);
            }
        }
        
        internal static string MainWindow_OpenConfigErrorContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149427), resourceCulture);
            }
        }
        
        internal static string MainWindow_OpenConfigErrorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149403), resourceCulture);
            }
        }
        
        internal static string MainWindow_OpenFileDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149442), resourceCulture);
            }
        }
        
        internal static string MainWindow_StatusBarCompatibilityMode {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149039), resourceCulture);
            }
        }
        
        internal static string MainWindow_StatusBarReady {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149011), resourceCulture);
            }
        }
        
        internal static string MainWindow_UpdateAvailableHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149107), resourceCulture);
            }
        }
        
        internal static string MainWindow_UpdateAvailableText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149082), resourceCulture);
            }
        }
        
        internal static string MainWindow_UpdateFullTextIndex {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149127), resourceCulture);
            }
        }
        
        internal static string MainWindow_UpdatesAvailableNotification_Content {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149216), resourceCulture);
            }
        }
        
        internal static string MainWindow_UpdatesAvailableNotification_DetailsButton {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004149210), resourceCulture);
            }
        }
        
        internal static string MainWindow_UpdatesAvailableNotification_Header {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148766), resourceCulture);
            }
        }
        
        internal static string MarkAuthorAsSynonymTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148811), resourceCulture);
            }
        }
        
        internal static string MarkBookCommand_MarkBookAsTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148905), resourceCulture);
            }
        }
        
        internal static string MergeAuthorsTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148894), resourceCulture);
            }
        }
        
        internal static string MoveAllSourcesCommand_MoveButtonText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148981), resourceCulture);
            }
        }
        
        internal static string MoveAllSourcesCommand_TaskDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148952), resourceCulture);
            }
        }
        
        internal static string MoveAllSourcesCommand_TaskDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148490), resourceCulture);
            }
        }
        
        internal static string MoveAllSourcesCommand_TaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148607), resourceCulture);
            }
        }
        
        internal static string MyHomeLibImportDialog_ImportButtonText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148568), resourceCulture);
            }
        }
        
        internal static string MyHomeLibImportDialog_OpenFileDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148621), resourceCulture);
            }
        }
        
        internal static string MyHomeLibImportDialog_SelectFolderDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148733), resourceCulture);
            }
        }
        
        internal static string MyHomeLibImportOptions_LocalHost {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148265), resourceCulture);
            }
        }
        
        internal static string NetworkOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148240), resourceCulture);
            }
        }
        
        internal static string NetworkOptionsPage_ConnectThrough {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148346), resourceCulture);
            }
        }
        
        internal static string NetworkOptionsPage_DoNotUse {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148386), resourceCulture);
            }
        }
        
        internal static string NetworkOptionsPage_DownloadFolderEditorLabel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148352), resourceCulture);
            }
        }
        
        internal static string NetworkOptionsPage_UserDefaultSettings {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004148479), resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004220693), resourceCulture);
            }
        }
        
        internal static string NotEmptyDatabaseNameValidationRule_ErrorText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152096), resourceCulture);
            }
        }
        
        internal static string NotEmptyServerNameValidationRule_ErrorText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152095), resourceCulture);
            }
        }
        
        internal static string NotEmptyValidationRule_ErrorText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152140), resourceCulture);
            }
        }
        
        internal static string NullableUserNameConverter_GuestUserName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152247), resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004123123), resourceCulture);
            }
        }
        
        internal static string PatternEditorDialog_LowercaseFilename {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152217), resourceCulture);
            }
        }
        
        internal static string PatternEditorDialog_ReplaceWhitespace {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152269), resourceCulture);
            }
        }
        
        internal static string PatternEditorDialog_Transliteration {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151857), resourceCulture);
            }
        }
        
        internal static string PatternEditorDialog_UpcaseFilename {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151911), resourceCulture);
            }
        }
        
        internal static string RatingMenuCommand_ClearRatingCommand {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004204677), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutDaysAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151884), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutHourAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151989), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutHoursAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151962), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutMinuteAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152000), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutMinutesAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151607), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutMonthAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151579), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutMonthsAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151617), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutWeeksAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151732), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutYearAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151706), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_AboutYearsAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151747), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_JustNow {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151337), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_LastWeek {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151317), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_LessThanMinuteAgo {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151422), resourceCulture);
            }
        }
        
        internal static string RelativeTimeConverter_Yesterday {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151456), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_DeleteAllBooksCheckbox {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151434), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_DeleteAuthorConfirmation {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151547), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_DeleteAuthorHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151094), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_DeleteButtonHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151067), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_DeleteTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151116), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_ErrorDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151221), resourceCulture);
            }
        }
        
        internal static string RemoveAuthorCommand_ErrorDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151270), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_DeleteBookConfirmation {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151242), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_DeleteBookHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150845), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_DeleteBooksConfirmation {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150882), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_DeleteBooksHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150866), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_DeleteButtonHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150968), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_DeleteTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004151023), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_ErrorDialogContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150998), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_ErrorDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150589), resourceCulture);
            }
        }
        
        internal static string RemoveBookCommand_RemoveFilesCheckbox {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150627), resourceCulture);
            }
        }
        
        internal static string RemoveBookSerieCommand_DeleteBookSerieHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150615), resourceCulture);
            }
        }
        
        internal static string RemoveBookSerieCommand_DeleteButtonHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150658), resourceCulture);
            }
        }
        
        internal static string RemoveBookSerieCommand_ErrorDialogHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150770), resourceCulture);
            }
        }
        
        internal static string RemoveBookSerieCommand_RemoveAllBooksCheckBox {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150309), resourceCulture);
            }
        }
        
        internal static string RemoveBookSerieCommand_RemoveBookSerieConfirmation {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150289), resourceCulture);
            }
        }
        
        internal static string RemoveBookSerieCommand_TaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150358), resourceCulture);
            }
        }
        
        internal static string ResetLayout {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150448), resourceCulture);
            }
        }
        
        internal static string Retry {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150414), resourceCulture);
            }
        }
        
        internal static string SaveToDiskCommand_SaveDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150418), resourceCulture);
            }
        }
        
        internal static string SaveToDiskCommand_SaveTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004150522), resourceCulture);
            }
        }
        
        internal static string SearchBoxEmptyText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154151), resourceCulture);
            }
        }
        
        internal static string SearchOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154172), resourceCulture);
            }
        }
        
        internal static string SearchView_TitleWithQueryString {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154137), resourceCulture);
            }
        }
        
        internal static string SequenceNameElement_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154179), resourceCulture);
            }
        }
        
        internal static string SequenceNumberElement_Description001 {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154285), resourceCulture);
            }
        }
        
        internal static string SequenceNumberElement_Description01 {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154256), resourceCulture);
            }
        }
        
        internal static string SequenceNumberElement_Description1 {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154310), resourceCulture);
            }
        }
        
        internal static string SetRatingCommandTaskName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153903), resourceCulture);
            }
        }
        
        internal static string SevenZipFileExport_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153870), resourceCulture);
            }
        }
        
        internal static string SortAscending {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004139690), resourceCulture);
            }
        }
        
        internal static string SortDescending {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004139654), resourceCulture);
            }
        }
        
        internal static string UpdateAvailableDialog_DownloadNow {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153963), resourceCulture);
            }
        }
        
        internal static string UpdateAvailableDialog_IgnoreThisUpdate {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153939), resourceCulture);
            }
        }
        
        internal static string UpdateAvailableDialog_ReleaseNotes {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153988), resourceCulture);
            }
        }
        
        internal static string UpdateAvailableDialog_RemindMeLater {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154093), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_BetaReleaseChannel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004154067), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153607), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_CheckFrequency_Daily {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153697), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_CheckFrequency_Hourly {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153683), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_CheckFrequency_Monthly {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153730), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_CheckFrequency_Weekly {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153842), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_DefaultReleaseChannel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153381), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_EAPReleaseChannel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153364), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_MilestoneReleasChannel {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153467), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_NoUpdatesFoundContent {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153515), resourceCulture);
            }
        }
        
        internal static string UpdatesOptionsPage_NoUpdatesFoundHeader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153498), resourceCulture);
            }
        }
        
        internal static string UserDefinedCommand_BatchErrorText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153548), resourceCulture);
            }
        }
        
        internal static string UserDefinedCommand_ErrorOpenFileForWriting {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153140), resourceCulture);
            }
        }
        
        internal static string UserMenuEntryEditor_BrowseForAppDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153189), resourceCulture);
            }
        }
        
        internal static string UserMenuEntryEditor_BrowseForWorkingDirDialogTitle {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153171), resourceCulture);
            }
        }
        
        internal static string UserMenuEntryEditor_EditNamingPatternLabelText {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153224), resourceCulture);
            }
        }
        
        internal static string ViewOptionsPage_CategoryName {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004153285), resourceCulture);
            }
        }
        
        internal static string ViewOptionsPage_None {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152864), resourceCulture);
            }
        }
        
        internal static string ViewOptionsPage_OpenBookInReader {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152839), resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004220698), resourceCulture);
            }
        }
        
        internal static string ZipFileExport_Description {
            get {
                return ResourceManager.GetString(global::StringTable.GetString(2004152942), resourceCulture);
            }
        }
        
        internal static string KEY_DATABASE_SECTION {
            get {
                return ResourceManager.GetString("KEY_DATABASE_SECTION", resourceCulture);
            }
        }
        
        internal static string SOURCE_NAME {
            get {
                return ResourceManager.GetString("SOURCE_NAME", resourceCulture);
            }
        }
        
        internal static string LibraryName {
            get {
                return ResourceManager.GetString("LibraryName", resourceCulture);
            }
        }
        
        internal static string ArgumentInvalidValue {
            get {
                return ResourceManager.GetString("ArgumentInvalidValue", resourceCulture);
            }
        }
            
        internal static string DownloadStatusDialog_CancelButtonContent_OnError {
            get {
                return ResourceManager.GetString("DownloadStatusDialog_CancelButtonContent_OnError", resourceCulture);
            }
        }
        
        internal static string KEY_RECENT_SERVER_SECTION {
            get {
                return ResourceManager.GetString("KEY_RECENT_SERVER_SECTION", resourceCulture);
            }
        }
        
        internal static string ValidationRules_MirrorUrlValidationRule_ErrorEmpty {
            get {
                return ResourceManager.GetString("ValidationRules_MirrorUrlValidationRule_ErrorEmpty", resourceCulture);
            }
        }
        
        internal static string ValidationRules_MirrorUrlValidationRule_ErrorInvalid {
            get {
                return ResourceManager.GetString("ValidationRules_MirrorUrlValidationRule_ErrorInvalid", resourceCulture);
            }
        }
        
        internal static string TaskDialog_CheckBoxLabel {
            get {
                return ResourceManager.GetString("TaskDialog_CheckBoxLabel", resourceCulture);
            }
        }
        
        internal static string TaskDialogTitle {
            get {
                return ResourceManager.GetString("TaskDialogTitle", resourceCulture);
            }
        }
        
        internal static string UserMenuEntryEditor_DescriptionPropertyMissingError {
            get {
                return ResourceManager.GetString("UserMenuEntryEditor_DescriptionPropertyMissingError", resourceCulture);
            }
        }
        
        internal static string UserMenuEntryEditor_ApplicationPropertyMissingError {
            get {
                return ResourceManager.GetString("UserMenuEntryEditor_ApplicationPropertyMissingError", resourceCulture);
            }
        }
        
        internal static string ConnectToServerDialog_XMLFileFilter {
            get {
                return ResourceManager.GetString("ConnectToServerDialog_XMLFileFilter", resourceCulture);
            }
        }
        
        internal static string DialogBoxTitle {
            get {
                return ResourceManager.GetString("DialogBoxTitle", resourceCulture);
            }
        }
        
        internal static string AppTitle {
            get {
                return ResourceManager.GetString("AppTitle", resourceCulture);
            }
        }
        
        internal static string Fb2LibraryTitle {
            get {
                return ResourceManager.GetString("Fb2LibraryTitle", resourceCulture);
            }
        }
        
        internal static string ImportBooksProgressMonitor_CreateDatabase {
            get {
                return ResourceManager.GetString("ImportBooksProgressMonitor_CreateDatabase", resourceCulture);
            }
        }
        
        internal static string ImportCollection_Completed {
            get {
                return ResourceManager.GetString("ImportCollection_Completed", resourceCulture);
            }
        }
        
        internal static string ImportCollection_Success {
            get {
                return ResourceManager.GetString("ImportCollection_Success", resourceCulture);
            }
        }
        
        internal static string MainWindow_DatabaseErrorMissedDatabaseInfo {
            get {
                return ResourceManager.GetString("MainWindow_DatabaseErrorMissedDatabaseInfo", resourceCulture);
            }
        }
        
        internal static string MainWindow_FirebirdIncompatibleServerContent {
            get {
                return ResourceManager.GetString("MainWindow_FirebirdIncompatibleServerContent", resourceCulture);
            }
        }
        
        internal static string MainWindow_FirebirdIncompatibleServerHeader {
            get {
                return ResourceManager.GetString("MainWindow_FirebirdIncompatibleServerHeader", resourceCulture);
            }
        }
        
        internal static string MainWindow_MigrateRequartContent1 {
            get {
                return ResourceManager.GetString("MainWindow_MigrateRequartContent1", resourceCulture);
            }
        }
        
        internal static string MainWindow_MigrateRequartContent2 {
            get {
                return ResourceManager.GetString("MainWindow_MigrateRequartContent2", resourceCulture);
            }
        }
        
        internal static string MainWindow_MigrateRequartHeader {
            get {
                return ResourceManager.GetString("MainWindow_MigrateRequartHeader", resourceCulture);
            }
        }
        
        internal static string MainWindow_MigrationInProgress {
            get {
                return ResourceManager.GetString("MainWindow_MigrationInProgress", resourceCulture);
            }
        }
        
        internal static string Main_OpenCancelledByErrorContent {
            get {
                return ResourceManager.GetString("Main_OpenCancelledByErrorContent", resourceCulture);
            }
        }
        
        internal static string Main_OpenCancelledByErrorHeader {
            get {
                return ResourceManager.GetString("Main_OpenCancelledByErrorHeader", resourceCulture);
            }
        }
        
        internal static string Main_ToolkitExceptionContent {
            get {
                return ResourceManager.GetString("Main_ToolkitExceptionContent", resourceCulture);
            }
        }
        
        internal static string Main_ToolkitExceptionHeader {
            get {
                return ResourceManager.GetString("Main_ToolkitExceptionHeader", resourceCulture);
            }
        }
        
        internal static string ProgressMonitorDialog_Title {
            get {
                return ResourceManager.GetString("ProgressMonitorDialog_Title", resourceCulture);
            }
        }
        
        internal static string UpdateCollectionProgressMonitor_CheckForUpdates {
            get {
                return ResourceManager.GetString("UpdateCollectionProgressMonitor_CheckForUpdates", resourceCulture);
            }
        }
        
        internal static string UpdateCollectionProgressMonitor_DownloadFile {
            get {
                return ResourceManager.GetString("UpdateCollectionProgressMonitor_DownloadFile", resourceCulture);
            }
        }
        
        internal static string CollectionFolder_NewCollection {
            get {
                return ResourceManager.GetString("CollectionFolder_NewCollection", resourceCulture);
            }
        }
            
        internal static string CollectionFolder_NewSmartCollection {
            get {
                return ResourceManager.GetString("CollectionFolder_NewSmartCollection", resourceCulture);
            }
        }
            
        internal static string CollectionFolder_NewCollectionFolder {
            get {
                return ResourceManager.GetString("CollectionFolder_NewCollectionFolder", resourceCulture);
            }
        }
            
        internal static string SaveToDiskCommand_AllFilesFilter {
            get {
                return ResourceManager.GetString("SaveToDiskCommand_AllFilesFilter", resourceCulture);
            }
        }
        
        internal static string Library_Root {
            get {
                return ResourceManager.GetString("Library_Root", resourceCulture);
            }
        }
        
        internal static string Library_Views {
            get {
                return ResourceManager.GetString("Library_Views", resourceCulture);
            }
        }
        
        internal static string Library_Title {
            get {
                return ResourceManager.GetString("Library_Title", resourceCulture);
            }
        }
        
        internal static string Library_Authors {
            get {
                return ResourceManager.GetString("Library_Authors", resourceCulture);
            }
        }
        
        internal static string Library_Genres {
            get {
                return ResourceManager.GetString("Library_Genres", resourceCulture);
            }
        }
        
        internal static string Library_BuiltIn {
            get {
                return ResourceManager.GetString("Library_BuiltIn", resourceCulture);
            }
        }
        
        internal static string Library_AllBooks {
            get {
                return ResourceManager.GetString("Library_AllBooks", resourceCulture);
            }
        }
        
        internal static string Library_RecentlyAdded {
            get {
                return ResourceManager.GetString("Library_RecentlyAdded", resourceCulture);
            }
        }
        
        internal static string Library_RecentlyRead {
            get {
                return ResourceManager.GetString("Library_RecentlyRead", resourceCulture);
            }
        }
        
        internal static string Library_Search {
            get {
                return ResourceManager.GetString("Library_Search", resourceCulture);
            }
        }
        
        internal static string Library_LastImport {
            get {
                return ResourceManager.GetString("Library_LastImport", resourceCulture);
            }
        }
        
        internal static string NewBookCollection_Title {
            get {
                return ResourceManager.GetString("NewBookCollection_Title", resourceCulture);
            }
        }
        
        internal static string ImportDialog_OpenFileDialogFilter {
            get {
                return ResourceManager.GetString("ImportDialog_OpenFileDialogFilter", resourceCulture);
            }
        }
        
        internal static string LegendItem_ArchiveError_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_ArchiveError_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_DatabaseError_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_DatabaseError_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_DuplicateIDDiffer_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_DuplicateIDDiffer_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_DuplicateNewer_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_DuplicateNewer_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_DuplicateOlder_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_DuplicateOlder_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_DuplicateTitleDiffer_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_DuplicateTitleDiffer_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_Duplicate_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_Duplicate_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_FilteredOut_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_FilteredOut_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_NeedDescription_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_NeedDescription_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_New_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_New_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_ParsingError_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_ParsingError_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_Ready_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_Ready_Tooltip", resourceCulture);
            }
        }
        
        internal static string LegendItem_Updated_Tooltip {
            get {
                return ResourceManager.GetString("LegendItem_Updated_Tooltip", resourceCulture);
            }
        }
        
        internal static string MyHomeLibImportDialog_OpenFileDialogFilter {
            get {
                return ResourceManager.GetString("MyHomeLibImportDialog_OpenFileDialogFilter", resourceCulture);
            }
        }
        
        internal static string Import_MoveSourceBook_Processing {
            get {
                return ResourceManager.GetString("Import_MoveSourceBook_Processing", resourceCulture);
            }
        }
    }
}
