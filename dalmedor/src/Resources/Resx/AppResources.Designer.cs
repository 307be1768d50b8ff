namespace dalmedor.Resources.Resx {
    using System;
    
    
    /// <summary>
    ///   En klass med starkt typade resurser för att bland annat leta upp lokaliserad text.
    /// </summary>
    // Den här klassen har genererats automatiskt av StronglyTypedResourceBuilder
    // klass via ett verktyg som t.ex. ResGen eller Visual Studio.
    // Om du vill lägga till eller ta bort en medlem ska du redigera .ResX-filen och sedan köra ResGen
    // med input-alternativet /str eller skapa om ditt VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   Returnerar den cachelagrade ResourceManager-instans som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("dalmedor.Resources.Resx.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter den aktuella trådens CurrentUICulture-egenskap för alla
        ///   resursuppslagningar genom att använda den här starkt typade resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Welcome {
            get {
                return ResourceManager.GetString("Welcome", resourceCulture);
            }
        }
        
        internal static string LoginInfoText {
            get {
                return ResourceManager.GetString("LoginInfoText", resourceCulture);
            }
        }
        
        internal static string EnterEmailToLogIn {
            get {
                return ResourceManager.GetString("EnterEmailToLogIn", resourceCulture);
            }
        }
        
        internal static string EmailPlaceholder {
            get {
                return ResourceManager.GetString("EmailPlaceholder", resourceCulture);
            }
        }
        
        internal static string LoginBannersText {
            get {
                return ResourceManager.GetString("LoginBannersText", resourceCulture);
            }
        }
        
        internal static string LoginBannersText_1 {
            get {
                return ResourceManager.GetString("LoginBannersText_1", resourceCulture);
            }
        }
        
        internal static string LoginBannersText_2 {
            get {
                return ResourceManager.GetString("LoginBannersText_2", resourceCulture);
            }
        }
        
        internal static string Ooops {
            get {
                return ResourceManager.GetString("Ooops", resourceCulture);
            }
        }
        
        internal static string InvalidEmailAddress {
            get {
                return ResourceManager.GetString("InvalidEmailAddress", resourceCulture);
            }
        }
        
        internal static string NoRegistrationTitle {
            get {
                return ResourceManager.GetString("NoRegistrationTitle", resourceCulture);
            }
        }
        
        internal static string NoRegistrationText {
            get {
                return ResourceManager.GetString("NoRegistrationText", resourceCulture);
            }
        }
        
        internal static string TechErr {
            get {
                return ResourceManager.GetString("TechErr", resourceCulture);
            }
        }
        
        internal static string LoginUnavailable {
            get {
                return ResourceManager.GetString("LoginUnavailable", resourceCulture);
            }
        }
        
        internal static string NoInternet {
            get {
                return ResourceManager.GetString("NoInternet", resourceCulture);
            }
        }
        
        internal static string InternetUnavailable {
            get {
                return ResourceManager.GetString("InternetUnavailable", resourceCulture);
            }
        }
        
        internal static string ContactUsBy {
            get {
                return ResourceManager.GetString("ContactUsBy", resourceCulture);
            }
        }
        
        internal static string Phone {
            get {
                return ResourceManager.GetString("Phone", resourceCulture);
            }
        }
        
        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        internal static string Spinner_LoggingIn {
            get {
                return ResourceManager.GetString("Spinner_LoggingIn", resourceCulture);
            }
        }
        
        internal static string Spinner_PageLoading {
            get {
                return ResourceManager.GetString("Spinner_PageLoading", resourceCulture);
            }
        }
        
        internal static string Spinner_GettingActivites {
            get {
                return ResourceManager.GetString("Spinner_GettingActivites", resourceCulture);
            }
        }
        
        internal static string EnterCode {
            get {
                return ResourceManager.GetString("EnterCode", resourceCulture);
            }
        }
        
        internal static string LoginCodeInfo {
            get {
                return ResourceManager.GetString("LoginCodeInfo", resourceCulture);
            }
        }
        
        internal static string WrongCodeTitle {
            get {
                return ResourceManager.GetString("WrongCodeTitle", resourceCulture);
            }
        }
        
        internal static string WrongCodeText {
            get {
                return ResourceManager.GetString("WrongCodeText", resourceCulture);
            }
        }
        
        internal static string SelectRaceTitle {
            get {
                return ResourceManager.GetString("SelectRaceTitle", resourceCulture);
            }
        }
        
        internal static string SelectRaceText {
            get {
                return ResourceManager.GetString("SelectRaceText", resourceCulture);
            }
        }
        
        internal static string SelectRaceErrorTitle {
            get {
                return ResourceManager.GetString("SelectRaceErrorTitle", resourceCulture);
            }
        }
        
        internal static string SelectRaceErrorText {
            get {
                return ResourceManager.GetString("SelectRaceErrorText", resourceCulture);
            }
        }
        
        internal static string SelectRegistrationTitle {
            get {
                return ResourceManager.GetString("SelectRegistrationTitle", resourceCulture);
            }
        }
        
        internal static string SelectRegistrationText_1 {
            get {
                return ResourceManager.GetString("SelectRegistrationText_1", resourceCulture);
            }
        }
        
        internal static string SelectRegistrationText_2 {
            get {
                return ResourceManager.GetString("SelectRegistrationText_2", resourceCulture);
            }
        }
        
        internal static string Menu_RunTalviZo {
            get {
                return ResourceManager.GetString("Menu_RunTalviZo", resourceCulture);
            }
        }
        
        internal static string Menu_FetchExternalActivities {
            get {
                return ResourceManager.GetString("Menu_FetchExternalActivities", resourceCulture);
            }
        }
        
        internal static string Menu_ManualRegistration {
            get {
                return ResourceManager.GetString("Menu_ManualRegistration", resourceCulture);
            }
        }
        
        internal static string Menu_TestRun {
            get {
                return ResourceManager.GetString("Menu_TestRun", resourceCulture);
            }
        }
        
        internal static string Menu_SaveResult {
            get {
                return ResourceManager.GetString("Menu_SaveResult", resourceCulture);
            }
        }
        
        internal static string Menu_GuessTime {
            get {
                return ResourceManager.GetString("Menu_GuessTime", resourceCulture);
            }
        }
        
        internal static string Menu_ResultListApp {
            get {
                return ResourceManager.GetString("Menu_ResultListApp", resourceCulture);
            }
        }
        
        internal static string Menu_RacePm {
            get {
                return ResourceManager.GetString("Menu_RacePm", resourceCulture);
            }
        }
        
        internal static string Menu_Faq {
            get {
                return ResourceManager.GetString("Menu_Faq", resourceCulture);
            }
        }
        
        internal static string Menu_ResultListTotal {
            get {
                return ResourceManager.GetString("Menu_ResultListTotal", resourceCulture);
            }
        }
        
        internal static string Menu_SuggestedRoutes {
            get {
                return ResourceManager.GetString("Menu_SuggestedRoutes", resourceCulture);
            }
        }
        
        internal static string Menu_MusicQuiz {
            get {
                return ResourceManager.GetString("Menu_MusicQuiz", resourceCulture);
            }
        }
        
        internal static string Menu_Partners {
            get {
                return ResourceManager.GetString("Menu_Partners", resourceCulture);
            }
        }
        
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        internal static string Welcome_1 {
            get {
                return ResourceManager.GetString("Welcome_1", resourceCulture);
            }
        }
        
        internal static string Welcome_2 {
            get {
                return ResourceManager.GetString("Welcome_2", resourceCulture);
            }
        }
        
        internal static string RaceClosedTitle {
            get {
                return ResourceManager.GetString("RaceClosedTitle", resourceCulture);
            }
        }
        
        internal static string RaceClosedText {
            get {
                return ResourceManager.GetString("RaceClosedText", resourceCulture);
            }
        }
        
        internal static string RunAgainTitle {
            get {
                return ResourceManager.GetString("RunAgainTitle", resourceCulture);
            }
        }
        
        internal static string RunAgainText {
            get {
                return ResourceManager.GetString("RunAgainText", resourceCulture);
            }
        }
        
        internal static string AlreadyRunTitle {
            get {
                return ResourceManager.GetString("AlreadyRunTitle", resourceCulture);
            }
        }
        
        internal static string AlreadyRunText {
            get {
                return ResourceManager.GetString("AlreadyRunText", resourceCulture);
            }
        }
        
        internal static string UpdateResultsTitle {
            get {
                return ResourceManager.GetString("UpdateResultsTitle", resourceCulture);
            }
        }
        
        internal static string UpdateResultsText {
            get {
                return ResourceManager.GetString("UpdateResultsText", resourceCulture);
            }
        }
        
        internal static string SelectNewActivityTitle {
            get {
                return ResourceManager.GetString("SelectNewActivityTitle", resourceCulture);
            }
        }
        
        internal static string SelectNewActivityText {
            get {
                return ResourceManager.GetString("SelectNewActivityText", resourceCulture);
            }
        }
        
        internal static string ResaveNotConnected {
            get {
                return ResourceManager.GetString("ResaveNotConnected", resourceCulture);
            }
        }
        
        internal static string ResaveTechErr {
            get {
                return ResourceManager.GetString("ResaveTechErr", resourceCulture);
            }
        }
        
        internal static string TestRunIosOnly {
            get {
                return ResourceManager.GetString("TestRunIosOnly", resourceCulture);
            }
        }
        
        internal static string TestRunDistance {
            get {
                return ResourceManager.GetString("TestRunDistance", resourceCulture);
            }
        }
        
        internal static string TestRun2Point5K {
            get {
                return ResourceManager.GetString("TestRun2Point5K", resourceCulture);
            }
        }
        
        internal static string Flag {
            get {
                return ResourceManager.GetString("Flag", resourceCulture);
            }
        }
        
        internal static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        internal static string Swedish {
            get {
                return ResourceManager.GetString("Swedish", resourceCulture);
            }
        }
        
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        internal static string ReadMore {
            get {
                return ResourceManager.GetString("ReadMore", resourceCulture);
            }
        }
        
        internal static string BehindPacer {
            get {
                return ResourceManager.GetString("BehindPacer", resourceCulture);
            }
        }
        
        internal static string AheadOfPacer {
            get {
                return ResourceManager.GetString("AheadOfPacer", resourceCulture);
            }
        }
        
        internal static string ChangeLanguage {
            get {
                return ResourceManager.GetString("ChangeLanguage", resourceCulture);
            }
        }
        
        internal static string MyProfile {
            get {
                return ResourceManager.GetString("MyProfile", resourceCulture);
            }
        }
        
        internal static string UploadImage {
            get {
                return ResourceManager.GetString("UploadImage", resourceCulture);
            }
        }
        
        internal static string MyTeammates {
            get {
                return ResourceManager.GetString("MyTeammates", resourceCulture);
            }
        }
        
        internal static string ShareApp {
            get {
                return ResourceManager.GetString("ShareApp", resourceCulture);
            }
        }
        
        internal static string ShareLiveLink {
            get {
                return ResourceManager.GetString("ShareLiveLink", resourceCulture);
            }
        }
        
        internal static string ConnectExternalServices {
            get {
                return ResourceManager.GetString("ConnectExternalServices", resourceCulture);
            }
        }
        
        internal static string ChangeRaceReg {
            get {
                return ResourceManager.GetString("ChangeRaceReg", resourceCulture);
            }
        }
        
        internal static string Logout {
            get {
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        internal static string NoActiveRegs {
            get {
                return ResourceManager.GetString("NoActiveRegs", resourceCulture);
            }
        }
        
        internal static string NoActiveRegsMessage {
            get {
                return ResourceManager.GetString("NoActiveRegsMessage", resourceCulture);
            }
        }
        
        internal static string UploadFrom {
            get {
                return ResourceManager.GetString("UploadFrom", resourceCulture);
            }
        }
        
        internal static string DeleteProfilePicture {
            get {
                return ResourceManager.GetString("DeleteProfilePicture", resourceCulture);
            }
        }
        
        internal static string Camera {
            get {
                return ResourceManager.GetString("Camera", resourceCulture);
            }
        }
        
        internal static string ImageLibrary {
            get {
                return ResourceManager.GetString("ImageLibrary", resourceCulture);
            }
        }
        
        internal static string DeletingProfilePicture {
            get {
                return ResourceManager.GetString("DeletingProfilePicture", resourceCulture);
            }
        }
        
        internal static string DeletedProfilePicture {
            get {
                return ResourceManager.GetString("DeletedProfilePicture", resourceCulture);
            }
        }
        
        internal static string SavingProfilePicture {
            get {
                return ResourceManager.GetString("SavingProfilePicture", resourceCulture);
            }
        }
        
        internal static string SavedProfilePicture {
            get {
                return ResourceManager.GetString("SavedProfilePicture", resourceCulture);
            }
        }
        
        internal static string CameraPermissions {
            get {
                return ResourceManager.GetString("CameraPermissions", resourceCulture);
            }
        }
        
        internal static string CameraPermissionsMessage {
            get {
                return ResourceManager.GetString("CameraPermissionsMessage", resourceCulture);
            }
        }
        
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        internal static string SaveChangesError {
            get {
                return ResourceManager.GetString("SaveChangesError", resourceCulture);
            }
        }
        
        internal static string SaveChangesErrorMessage {
            get {
                return ResourceManager.GetString("SaveChangesErrorMessage", resourceCulture);
            }
        }
        
        internal static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        internal static string ReallyRemoveExternalConnection {
            get {
                return ResourceManager.GetString("ReallyRemoveExternalConnection", resourceCulture);
            }
        }
        
        internal static string RemovingExternalConnection {
            get {
                return ResourceManager.GetString("RemovingExternalConnection", resourceCulture);
            }
        }
        
        internal static string RemovingExternalConnectionDone {
            get {
                return ResourceManager.GetString("RemovingExternalConnectionDone", resourceCulture);
            }
        }
        
        internal static string RemovingExternalConnectionFailed {
            get {
                return ResourceManager.GetString("RemovingExternalConnectionFailed", resourceCulture);
            }
        }
        
        internal static string RemovingExternalConnectionFailedMessage {
            get {
                return ResourceManager.GetString("RemovingExternalConnectionFailedMessage", resourceCulture);
            }
        }
        
        internal static string ExternalConnectionDone {
            get {
                return ResourceManager.GetString("ExternalConnectionDone", resourceCulture);
            }
        }
        
        internal static string ShareTheApp {
            get {
                return ResourceManager.GetString("ShareTheApp", resourceCulture);
            }
        }
        
        internal static string ShareSplitsTitle {
            get {
                return ResourceManager.GetString("ShareSplitsTitle", resourceCulture);
            }
        }
        
        internal static string ShareSplitsSubject {
            get {
                return ResourceManager.GetString("ShareSplitsSubject", resourceCulture);
            }
        }
        
        internal static string ShareSplitsText {
            get {
                return ResourceManager.GetString("ShareSplitsText", resourceCulture);
            }
        }
        
        internal static string GettingRegs {
            get {
                return ResourceManager.GetString("GettingRegs", resourceCulture);
            }
        }
        
        internal static string ReallyLogOut {
            get {
                return ResourceManager.GetString("ReallyLogOut", resourceCulture);
            }
        }
        
        internal static string LoggedOut {
            get {
                return ResourceManager.GetString("LoggedOut", resourceCulture);
            }
        }
        
        internal static string ConnectedTo {
            get {
                return ResourceManager.GetString("ConnectedTo", resourceCulture);
            }
        }
        
        internal static string SelectExternalProviderPageHeader {
            get {
                return ResourceManager.GetString("SelectExternalProviderPageHeader", resourceCulture);
            }
        }
        
        internal static string SelectExternalProviderPageInfo {
            get {
                return ResourceManager.GetString("SelectExternalProviderPageInfo", resourceCulture);
            }
        }
        
        internal static string AboutUsPageHeader {
            get {
                return ResourceManager.GetString("AboutUsPageHeader", resourceCulture);
            }
        }
        
        internal static string AboutUsPageInfo {
            get {
                return ResourceManager.GetString("AboutUsPageInfo", resourceCulture);
            }
        }
        
        internal static string AboutUsSupport {
            get {
                return ResourceManager.GetString("AboutUsSupport", resourceCulture);
            }
        }
        
        internal static string AboutUsTerms {
            get {
                return ResourceManager.GetString("AboutUsTerms", resourceCulture);
            }
        }
        
        internal static string AboutUsPrivacy {
            get {
                return ResourceManager.GetString("AboutUsPrivacy", resourceCulture);
            }
        }
        
        internal static string AboutUsApp {
            get {
                return ResourceManager.GetString("AboutUsApp", resourceCulture);
            }
        }
        
        internal static string AboutUsContactVia {
            get {
                return ResourceManager.GetString("AboutUsContactVia", resourceCulture);
            }
        }
        
        internal static string AboutUsContactViaPhone {
            get {
                return ResourceManager.GetString("AboutUsContactViaPhone", resourceCulture);
            }
        }
        
        internal static string AboutUsContactViaEmail {
            get {
                return ResourceManager.GetString("AboutUsContactViaEmail", resourceCulture);
            }
        }
        
        internal static string AboutUsNotStartEmailClient {
            get {
                return ResourceManager.GetString("AboutUsNotStartEmailClient", resourceCulture);
            }
        }
        
        internal static string AboutUsNotStartEmailClientMessage {
            get {
                return ResourceManager.GetString("AboutUsNotStartEmailClientMessage", resourceCulture);
            }
        }
        
        internal static string AboutUsNotStartEmailClientMessage2 {
            get {
                return ResourceManager.GetString("AboutUsNotStartEmailClientMessage2", resourceCulture);
            }
        }
        
        internal static string ShowOffer {
            get {
                return ResourceManager.GetString("ShowOffer", resourceCulture);
            }
        }
        
        internal static string ArticlePoints {
            get {
                return ResourceManager.GetString("ArticlePoints", resourceCulture);
            }
        }
        
        internal static string BadgePageHeader {
            get {
                return ResourceManager.GetString("BadgePageHeader", resourceCulture);
            }
        }
        
        internal static string BadgePageInfo {
            get {
                return ResourceManager.GetString("BadgePageInfo", resourceCulture);
            }
        }
        
        internal static string ChallengesPageHeader {
            get {
                return ResourceManager.GetString("ChallengesPageHeader", resourceCulture);
            }
        }
        
        internal static string ChallengesPageInfo {
            get {
                return ResourceManager.GetString("ChallengesPageInfo", resourceCulture);
            }
        }
        
        internal static string ChallengeAccept {
            get {
                return ResourceManager.GetString("ChallengeAccept", resourceCulture);
            }
        }
        
        internal static string ChallangeAccepted {
            get {
                return ResourceManager.GetString("ChallangeAccepted", resourceCulture);
            }
        }
        
        internal static string ChallengeCompleted {
            get {
                return ResourceManager.GetString("ChallengeCompleted", resourceCulture);
            }
        }
        
        internal static string ChallengeMissed {
            get {
                return ResourceManager.GetString("ChallengeMissed", resourceCulture);
            }
        }
        
        internal static string CountdownPageHeader {
            get {
                return ResourceManager.GetString("CountdownPageHeader", resourceCulture);
            }
        }
        
        internal static string CountdownPageInfo {
            get {
                return ResourceManager.GetString("CountdownPageInfo", resourceCulture);
            }
        }
        
        internal static string CountdownUntilStart {
            get {
                return ResourceManager.GetString("CountdownUntilStart", resourceCulture);
            }
        }
        
        internal static string CountdownDay {
            get {
                return ResourceManager.GetString("CountdownDay", resourceCulture);
            }
        }
        
        internal static string CountdownDays {
            get {
                return ResourceManager.GetString("CountdownDays", resourceCulture);
            }
        }
        
        internal static string ShellProfile {
            get {
                return ResourceManager.GetString("ShellProfile", resourceCulture);
            }
        }
        
        internal static string ShellStart {
            get {
                return ResourceManager.GetString("ShellStart", resourceCulture);
            }
        }
        
        internal static string ShellArticles {
            get {
                return ResourceManager.GetString("ShellArticles", resourceCulture);
            }
        }
        
        internal static string ShellChallenges {
            get {
                return ResourceManager.GetString("ShellChallenges", resourceCulture);
            }
        }
        
        internal static string ShellAbout {
            get {
                return ResourceManager.GetString("ShellAbout", resourceCulture);
            }
        }
        
        internal static string ShellWorkout {
            get {
                return ResourceManager.GetString("ShellWorkout", resourceCulture);
            }
        }
        
        internal static string GuessHeading {
            get {
                return ResourceManager.GetString("GuessHeading", resourceCulture);
            }
        }
        
        internal static string GuessHour {
            get {
                return ResourceManager.GetString("GuessHour", resourceCulture);
            }
        }
        
        internal static string GuessMin {
            get {
                return ResourceManager.GetString("GuessMin", resourceCulture);
            }
        }
        
        internal static string GuessSec {
            get {
                return ResourceManager.GetString("GuessSec", resourceCulture);
            }
        }
        
        internal static string SaveMyGuess {
            get {
                return ResourceManager.GetString("SaveMyGuess", resourceCulture);
            }
        }
        
        internal static string YourGuess {
            get {
                return ResourceManager.GetString("YourGuess", resourceCulture);
            }
        }
        
        internal static string YourResult {
            get {
                return ResourceManager.GetString("YourResult", resourceCulture);
            }
        }
        
        internal static string DifferenceGuessResult {
            get {
                return ResourceManager.GetString("DifferenceGuessResult", resourceCulture);
            }
        }
        
        internal static string SavingGuess {
            get {
                return ResourceManager.GetString("SavingGuess", resourceCulture);
            }
        }
        
        internal static string GuessSaved {
            get {
                return ResourceManager.GetString("GuessSaved", resourceCulture);
            }
        }
        
        internal static string DefaultGuessText {
            get {
                return ResourceManager.GetString("DefaultGuessText", resourceCulture);
            }
        }
        
        internal static string SaveGuessErrorHeader {
            get {
                return ResourceManager.GetString("SaveGuessErrorHeader", resourceCulture);
            }
        }
        
        internal static string SaveGuessErrorText {
            get {
                return ResourceManager.GetString("SaveGuessErrorText", resourceCulture);
            }
        }
        
        internal static string GuessSpinnersHeader {
            get {
                return ResourceManager.GetString("GuessSpinnersHeader", resourceCulture);
            }
        }
        
        internal static string Tracking_TitleBarDefaultText {
            get {
                return ResourceManager.GetString("Tracking_TitleBarDefaultText", resourceCulture);
            }
        }
        
        internal static string Tracking_Distance {
            get {
                return ResourceManager.GetString("Tracking_Distance", resourceCulture);
            }
        }
        
        internal static string Tracking_meter {
            get {
                return ResourceManager.GetString("Tracking_meter", resourceCulture);
            }
        }
        
        internal static string Tracking_km {
            get {
                return ResourceManager.GetString("Tracking_km", resourceCulture);
            }
        }
        
        internal static string Tracking_kilometer {
            get {
                return ResourceManager.GetString("Tracking_kilometer", resourceCulture);
            }
        }
        
        internal static string Tracking_Time {
            get {
                return ResourceManager.GetString("Tracking_Time", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacingFor {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacingFor", resourceCulture);
            }
        }
        
        internal static string Tracking_Tempo {
            get {
                return ResourceManager.GetString("Tracking_Tempo", resourceCulture);
            }
        }
        
        internal static string Tracking_AvgTempo {
            get {
                return ResourceManager.GetString("Tracking_AvgTempo", resourceCulture);
            }
        }
        
        internal static string Tracking_Speed {
            get {
                return ResourceManager.GetString("Tracking_Speed", resourceCulture);
            }
        }
        
        internal static string Tracking_AvgSpeed {
            get {
                return ResourceManager.GetString("Tracking_AvgSpeed", resourceCulture);
            }
        }
        
        internal static string Tracking_AwaitingGps {
            get {
                return ResourceManager.GetString("Tracking_AwaitingGps", resourceCulture);
            }
        }
        
        internal static string Tracking_Start {
            get {
                return ResourceManager.GetString("Tracking_Start", resourceCulture);
            }
        }
        
        internal static string Tracking_RemainingDistance {
            get {
                return ResourceManager.GetString("Tracking_RemainingDistance", resourceCulture);
            }
        }
        
        internal static string Tracking_Cancel {
            get {
                return ResourceManager.GetString("Tracking_Cancel", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacerOptionsHeader {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacerOptionsHeader", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacerOptionsText {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacerOptionsText", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacerRunOn {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacerRunOn", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacerHourTitle {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacerHourTitle", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacerMinutesTitle {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacerMinutesTitle", resourceCulture);
            }
        }
        
        internal static string Tracking_VirtualPacerSecondsTitle {
            get {
                return ResourceManager.GetString("Tracking_VirtualPacerSecondsTitle", resourceCulture);
            }
        }
        
        internal static string Tracking_tim {
            get {
                return ResourceManager.GetString("Tracking_tim", resourceCulture);
            }
        }
        
        internal static string Tracking_min {
            get {
                return ResourceManager.GetString("Tracking_min", resourceCulture);
            }
        }
        
        internal static string Tracking_sek {
            get {
                return ResourceManager.GetString("Tracking_sek", resourceCulture);
            }
        }
        
        internal static string Tracking_PacerSkip {
            get {
                return ResourceManager.GetString("Tracking_PacerSkip", resourceCulture);
            }
        }
        
        internal static string Tracking_SaveTitle {
            get {
                return ResourceManager.GetString("Tracking_SaveTitle", resourceCulture);
            }
        }
        
        internal static string Tracking_SaveYes {
            get {
                return ResourceManager.GetString("Tracking_SaveYes", resourceCulture);
            }
        }
        
        internal static string Tracking_SaveNo {
            get {
                return ResourceManager.GetString("Tracking_SaveNo", resourceCulture);
            }
        }
        
        internal static string Tracking_SaveDiscard {
            get {
                return ResourceManager.GetString("Tracking_SaveDiscard", resourceCulture);
            }
        }
        
        internal static string Tracking_SaveSaved {
            get {
                return ResourceManager.GetString("Tracking_SaveSaved", resourceCulture);
            }
        }
        
        internal static string Tracking_MapHint {
            get {
                return ResourceManager.GetString("Tracking_MapHint", resourceCulture);
            }
        }
        
        internal static string Tracking_NoGpsSignal {
            get {
                return ResourceManager.GetString("Tracking_NoGpsSignal", resourceCulture);
            }
        }
        
        internal static string Tracking_NoGpsSignalText {
            get {
                return ResourceManager.GetString("Tracking_NoGpsSignalText", resourceCulture);
            }
        }
        
        internal static string Tracking_NoGpsSignalText2 {
            get {
                return ResourceManager.GetString("Tracking_NoGpsSignalText2", resourceCulture);
            }
        }
        
        internal static string Tracking_NoGps {
            get {
                return ResourceManager.GetString("Tracking_NoGps", resourceCulture);
            }
        }
        
        internal static string Tracking_NoGpsText {
            get {
                return ResourceManager.GetString("Tracking_NoGpsText", resourceCulture);
            }
        }
        
        internal static string Tracking_GpsOff {
            get {
                return ResourceManager.GetString("Tracking_GpsOff", resourceCulture);
            }
        }
        
        internal static string Tracking_GpsOffText {
            get {
                return ResourceManager.GetString("Tracking_GpsOffText", resourceCulture);
            }
        }
        
        internal static string Tracking_GpsNotAllowed {
            get {
                return ResourceManager.GetString("Tracking_GpsNotAllowed", resourceCulture);
            }
        }
        
        internal static string Tracking_GpsNotAllowedText {
            get {
                return ResourceManager.GetString("Tracking_GpsNotAllowedText", resourceCulture);
            }
        }
        
        internal static string Tracking_DistanceMissing {
            get {
                return ResourceManager.GetString("Tracking_DistanceMissing", resourceCulture);
            }
        }
        
        internal static string Tracking_DistanceMissingText {
            get {
                return ResourceManager.GetString("Tracking_DistanceMissingText", resourceCulture);
            }
        }
        
        internal static string Tracking_ReallyDeleteWorkout {
            get {
                return ResourceManager.GetString("Tracking_ReallyDeleteWorkout", resourceCulture);
            }
        }
        
        internal static string Tracking_ReallyDeleteWorkoutText {
            get {
                return ResourceManager.GetString("Tracking_ReallyDeleteWorkoutText", resourceCulture);
            }
        }
        
        internal static string Tracking_YesDelete {
            get {
                return ResourceManager.GetString("Tracking_YesDelete", resourceCulture);
            }
        }
        
        internal static string Tracking_NoCancel {
            get {
                return ResourceManager.GetString("Tracking_NoCancel", resourceCulture);
            }
        }
        
        internal static string Tracking_Pacer {
            get {
                return ResourceManager.GetString("Tracking_Pacer", resourceCulture);
            }
        }
        
        internal static string Tracking_ChangePacer {
            get {
                return ResourceManager.GetString("Tracking_ChangePacer", resourceCulture);
            }
        }
        
        internal static string Tracking_RemovePacer {
            get {
                return ResourceManager.GetString("Tracking_RemovePacer", resourceCulture);
            }
        }
        
        internal static string Tracking_CancelTestRace {
            get {
                return ResourceManager.GetString("Tracking_CancelTestRace", resourceCulture);
            }
        }
        
        internal static string Tracking_CancelNo {
            get {
                return ResourceManager.GetString("Tracking_CancelNo", resourceCulture);
            }
        }
        
        internal static string Tracking_CancelYes {
            get {
                return ResourceManager.GetString("Tracking_CancelYes", resourceCulture);
            }
        }
        
        internal static string Tracking_RaceOpenUntil {
            get {
                return ResourceManager.GetString("Tracking_RaceOpenUntil", resourceCulture);
            }
        }
        
        internal static string Tracking_YouAre {
            get {
                return ResourceManager.GetString("Tracking_YouAre", resourceCulture);
            }
        }
        
        internal static string Tracking_AheadOfPacer {
            get {
                return ResourceManager.GetString("Tracking_AheadOfPacer", resourceCulture);
            }
        }
        
        internal static string Tracking_BehindPacer {
            get {
                return ResourceManager.GetString("Tracking_BehindPacer", resourceCulture);
            }
        }
        
        internal static string ManualRegistration {
            get {
                return ResourceManager.GetString("ManualRegistration", resourceCulture);
            }
        }
        
        internal static string ManualReg_Distance {
            get {
                return ResourceManager.GetString("ManualReg_Distance", resourceCulture);
            }
        }
        
        internal static string ManualReg_Time {
            get {
                return ResourceManager.GetString("ManualReg_Time", resourceCulture);
            }
        }
        
        internal static string ManualReg_Time_Hrs {
            get {
                return ResourceManager.GetString("ManualReg_Time_Hrs", resourceCulture);
            }
        }
        
        internal static string ManualReg_Time_Min {
            get {
                return ResourceManager.GetString("ManualReg_Time_Min", resourceCulture);
            }
        }
        
        internal static string ManualReg_Time_Sek {
            get {
                return ResourceManager.GetString("ManualReg_Time_Sek", resourceCulture);
            }
        }
        
        internal static string ManualReg_Save {
            get {
                return ResourceManager.GetString("ManualReg_Save", resourceCulture);
            }
        }
        
        internal static string ManualReg_Info {
            get {
                return ResourceManager.GetString("ManualReg_Info", resourceCulture);
            }
        }
        
        internal static string ManualReg_Error {
            get {
                return ResourceManager.GetString("ManualReg_Error", resourceCulture);
            }
        }
        
        internal static string ManualReg_ErrorDistance {
            get {
                return ResourceManager.GetString("ManualReg_ErrorDistance", resourceCulture);
            }
        }
        
        internal static string ManualReg_ErrorDistanceShort {
            get {
                return ResourceManager.GetString("ManualReg_ErrorDistanceShort", resourceCulture);
            }
        }
        
        internal static string ManualReg_TimeDistance {
            get {
                return ResourceManager.GetString("ManualReg_TimeDistance", resourceCulture);
            }
        }
        
        internal static string ManualReg_WorldRecord {
            get {
                return ResourceManager.GetString("ManualReg_WorldRecord", resourceCulture);
            }
        }
        
        internal static string ManualReg_TooFastInfo {
            get {
                return ResourceManager.GetString("ManualReg_TooFastInfo", resourceCulture);
            }
        }
        
        internal static string ManualReg_ResultUpdated {
            get {
                return ResourceManager.GetString("ManualReg_ResultUpdated", resourceCulture);
            }
        }
        
        internal static string ManualReg_SaveFailed {
            get {
                return ResourceManager.GetString("ManualReg_SaveFailed", resourceCulture);
            }
        }
        
        internal static string ManualReg_SaveFailedText {
            get {
                return ResourceManager.GetString("ManualReg_SaveFailedText", resourceCulture);
            }
        }
        
        internal static string RC_YouRan {
            get {
                return ResourceManager.GetString("RC_YouRan", resourceCulture);
            }
        }
        
        internal static string RC_YouRanOn {
            get {
                return ResourceManager.GetString("RC_YouRanOn", resourceCulture);
            }
        }
        
        internal static string RC_Continue {
            get {
                return ResourceManager.GetString("RC_Continue", resourceCulture);
            }
        }
        
        internal static string RC_WellDone {
            get {
                return ResourceManager.GetString("RC_WellDone", resourceCulture);
            }
        }
        
        internal static string RC_Congratulations {
            get {
                return ResourceManager.GetString("RC_Congratulations", resourceCulture);
            }
        }
        
        internal static string RC_TestRace {
            get {
                return ResourceManager.GetString("RC_TestRace", resourceCulture);
            }
        }
        
        internal static string RC_TechnicalError {
            get {
                return ResourceManager.GetString("RC_TechnicalError", resourceCulture);
            }
        }
        
        internal static string RC_TechnicalErrorInfo {
            get {
                return ResourceManager.GetString("RC_TechnicalErrorInfo", resourceCulture);
            }
        }
        
        internal static string RC_NoConnection {
            get {
                return ResourceManager.GetString("RC_NoConnection", resourceCulture);
            }
        }
        
        internal static string RC_NoConnectionInfo {
            get {
                return ResourceManager.GetString("RC_NoConnectionInfo", resourceCulture);
            }
        }
        
        internal static string ResultListTitle {
            get {
                return ResourceManager.GetString("ResultListTitle", resourceCulture);
            }
        }
        
        internal static string ResultListSearchPlaceholder {
            get {
                return ResourceManager.GetString("ResultListSearchPlaceholder", resourceCulture);
            }
        }
        
        internal static string ResultListSearch {
            get {
                return ResourceManager.GetString("ResultListSearch", resourceCulture);
            }
        }
        
        internal static string ResultListFilter {
            get {
                return ResourceManager.GetString("ResultListFilter", resourceCulture);
            }
        }
        
        internal static string ResultListPlaceHeading {
            get {
                return ResourceManager.GetString("ResultListPlaceHeading", resourceCulture);
            }
        }
        
        internal static string ResultListNameHeading {
            get {
                return ResourceManager.GetString("ResultListNameHeading", resourceCulture);
            }
        }
        
        internal static string ResultListTimeHeading {
            get {
                return ResourceManager.GetString("ResultListTimeHeading", resourceCulture);
            }
        }
        
        internal static string ResultListGuessDiffHeading {
            get {
                return ResourceManager.GetString("ResultListGuessDiffHeading", resourceCulture);
            }
        }
        
        internal static string ResultListAppUsersOnly {
            get {
                return ResourceManager.GetString("ResultListAppUsersOnly", resourceCulture);
            }
        }
        
        internal static string ResultListFilterTitle {
            get {
                return ResourceManager.GetString("ResultListFilterTitle", resourceCulture);
            }
        }
        
        internal static string ResultListClass {
            get {
                return ResourceManager.GetString("ResultListClass", resourceCulture);
            }
        }
        
        internal static string ResultListTeam {
            get {
                return ResourceManager.GetString("ResultListTeam", resourceCulture);
            }
        }
        
        internal static string ResultListSortBy {
            get {
                return ResourceManager.GetString("ResultListSortBy", resourceCulture);
            }
        }
        
        internal static string ResultListSortPlace {
            get {
                return ResourceManager.GetString("ResultListSortPlace", resourceCulture);
            }
        }
        
        internal static string ResultListSortGuess {
            get {
                return ResourceManager.GetString("ResultListSortGuess", resourceCulture);
            }
        }
        
        internal static string ResultListSortName {
            get {
                return ResourceManager.GetString("ResultListSortName", resourceCulture);
            }
        }
        
        internal static string ResultListReset {
            get {
                return ResourceManager.GetString("ResultListReset", resourceCulture);
            }
        }
        
        internal static string ResultListUnavailable {
            get {
                return ResourceManager.GetString("ResultListUnavailable", resourceCulture);
            }
        }
        
        internal static string ResultListNoInternet {
            get {
                return ResourceManager.GetString("ResultListNoInternet", resourceCulture);
            }
        }
        
        internal static string ResDet_Splits {
            get {
                return ResourceManager.GetString("ResDet_Splits", resourceCulture);
            }
        }
        
        internal static string ResDet_SplitsMissing {
            get {
                return ResourceManager.GetString("ResDet_SplitsMissing", resourceCulture);
            }
        }
        
        internal static string Import_header {
            get {
                return ResourceManager.GetString("Import_header", resourceCulture);
            }
        }
        
        internal static string Import_date {
            get {
                return ResourceManager.GetString("Import_date", resourceCulture);
            }
        }
        
        internal static string Import_distance {
            get {
                return ResourceManager.GetString("Import_distance", resourceCulture);
            }
        }
        
        internal static string Import_time {
            get {
                return ResourceManager.GetString("Import_time", resourceCulture);
            }
        }
        
        internal static string Import_selectWorkoutText {
            get {
                return ResourceManager.GetString("Import_selectWorkoutText", resourceCulture);
            }
        }
        
        internal static string Import_noWorkoutsText {
            get {
                return ResourceManager.GetString("Import_noWorkoutsText", resourceCulture);
            }
        }
        
        internal static string Spotify_header {
            get {
                return ResourceManager.GetString("Spotify_header", resourceCulture);
            }
        }
        
        internal static string Spotify_text {
            get {
                return ResourceManager.GetString("Spotify_text", resourceCulture);
            }
        }
        
        internal static string Video_rotate {
            get {
                return ResourceManager.GetString("Video_rotate", resourceCulture);
            }
        }
    }
}
