/*
 * Holds the configuration for one organisation's race setup as a flat bag of auto-properties: ids,
 * feature flags, category and article ids, section titles, race behaviour switches, links, contact
 * details and styling strings. It has no logic or validation. Every int starts at 0, every bool at
 * false and every string at null until something assigns it, so code that reads these values must
 * treat those defaults as possible input.
 */
namespace dalmedor.Models
{
    public class AppSettings
    {
        /// <summary>
        /// These three ids name the organisation, the race group and the race, and nothing here
        /// checks that they match one another.
        /// </summary>
        public int OrgId { get; set; }
        public int RaceGroupId { get; set; }
        public int RaceId { get; set; }
        /// <summary>
        /// Each feature flag is independent of the others. A false value cannot be told apart from
        /// a flag that was never assigned.
        /// </summary>
        public bool HasTracking { get; set; }
        public bool HasManualRegistration { get; set; }
        public bool HasResultList { get; set; }
        public bool HasArticles { get; set; }
        public bool HasTraining { get; set; }
        public bool HasCourses { get; set; }
        public bool HasQuiz { get; set; }
        public bool HasPlaylists { get; set; }
        public bool HasChallanges { get; set; }
        public bool HasRewards { get; set; }
        public bool HasSponsors { get; set; }
        public bool HasWorkouts { get; set; }
        public bool HasTeams { get; set; }
        public bool HasGuessYourTime { get; set; }
        public bool HasServiceProviders { get; set; }
        /// <summary>
        /// These category and article ids go with the flags and titles nearby. A value of 0 means
        /// the id was never set.
        /// </summary>
        public int ArticlesCatId { get; set; }
        public int TrainingCatId { get; set; }
        public int CoursesCatId { get; set; }
        public int SponsorsCatId { get; set; }
        public int GuessYourTimeArticleId { get; set; }
        public int VirtualPacerArticleId { get; set; }
        public int ConnectedServicesArticleId { get; set; }
        /// <summary>
        /// These section titles may be null, so any code that displays them needs its own fallback
        /// text.
        /// </summary>
        public string ArticlesTitle { get; set; }
        public string TrainingTitle { get; set; }
        public string CoursesTitle { get; set; }
        public string QuizTitle { get; set; }
        public string PlaylistsTitle { get; set; }
        public string ChallengesTitle { get; set; }
        public string RewardsTitle { get; set; }
        public string SponsorsTitle { get; set; }
        public string GuessYourTimeLinkText { get; set; }
        /// <summary>
        /// These race behaviour switches are all false by default, which keeps each behaviour off
        /// unless a setting turns it on.
        /// </summary>
        public bool IsPauseAllowed { get; set; }
        public bool IsRestartAllowed { get; set; }
        public bool IsMultipleResultsAllowed { get; set; }
        public bool HasSoundClips { get; set; }
        public bool HasCountdown { get; set; }
        public bool HasWarmupVideo { get; set; }
        public bool HasPostRaceSelfie { get; set; }
        public bool HasVirtualPacer { get; set; }
        /// <summary>
        /// Links and contact details are stored as raw strings, with no check that they are well
        /// formed or present.
        /// </summary>
        public string FinisherMedalUrl { get; set; }
        public string RaceMainUrl { get; set; }
        public string RacePmUrl { get; set; }
        public string RaceTermsUrl { get; set; }
        public string RaceCourseUrl { get; set; }
        public string RaceResultsUrl { get; set; }
        public string SupportUrl { get; set; }
        public string SupportEmail { get; set; }
        public string SupportPhone { get; set; }
        public string PrivacyUrl { get; set; }
        public string GeneralTermsUrl { get; set; }
        public string InstagramUrl { get; set; }
        public string FacebookUrl { get; set; }
        public string BannerUrl { get; set; }
        /// <summary>
        /// Styling values stay as strings here. They are converted to colours or fonts wherever
        /// they are read, and a null or empty value reaches that code unchanged.
        /// </summary>
        public string BackgroundColor { get; set; }
        public string BackgroundImage { get; set; }
        public string NavBarColor { get; set; }
        public string PrimaryColor { get; set; }
        public string PrimaryDarkColor { get; set; }
        public string PrimaryLightColor { get; set; }
        public string AccentColor { get; set; }
        public string TitleFontFamily { get; set; }
        public string TextFontFamily { get; set; }
        public string TextColor { get; set; }
        public string LinkColor { get; set; }
        public string ButtonStyle { get; set; }
        public string ButtonColor { get; set; }
        public string ButtonFontFamily { get; set; }
        public string ButtonTextColor { get; set; }
        public string DisabledButtonColor { get; set; }
    }
}
