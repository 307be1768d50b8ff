/*
 * Describes a training plan offered by an organization and turns its raw values into display
 * strings for target distance, target finish time, plan length, price and discount. The
 * conversions below assume TargetDistance is in meters and TargetFinishTime is in seconds.
 * PriceModelId 0 means no price model: the price text is blank and IsFreeOfCharge stays false.
 */
using System;
using System.Collections.Generic;

namespace dalmedor.Models.TrainingPlans
{
    public class TrainingPlan
    {
        public int Id { get; set; }
        public int OrganizationId { get; set; }        
        public int PriceModelId { get; set; }
        public double PriceInclVat { get; set; }        
        public Enums.EntityWorkoutType SportId { get; set; }
        public int CreatedById { get; set; }
        public DateTime CreatedAt { get; set; }
        public int LastEditedById { get; set; }
        public DateTime? LastEditedAt { get; set; }
        public string Name { get; set; }
        public string DescriptionText { get; set; }
        public double TargetDistance { get; set; }
        public double TargetFinishTime { get; set; }
        public DateTime? DefaultTargetDate { get; set; }
        public int DefaultTargetRaceId { get; set; }
        public int TotalDayCount { get; set; }
        public List<Image> Images { get; set; }
        public List<Video> Videos { get; set; }
        public List<Link> Links { get; set; }

        public string DisplayDistance
        {
            get {
                // Zero means no target and shows nothing. The marathon and half-marathon ranges
                // accept small variations in the stored distance, while 10000 must match exactly.
                if (TargetDistance == 0) {
                    return string.Empty;
                }
                else if (TargetDistance >= 42000 && TargetDistance <= 42200)
                {
                    return "Marathon";
                }
                else if (TargetDistance >= 21000 && TargetDistance <= 21100)
                {
                    return "Halvmara";
                }
                else if (TargetDistance == 10000)
                {
                    return "Milen";
                }
                return Utils.DistanceUtils.MetersToKm(TargetDistance, 1000);
            }
        }
        public string DisplayTime 
        {
            get {
                // Whole hours from one to six are spelled out as words. Only exact values match,
                // so 3601 falls to the default branch.
                switch (TargetFinishTime)
                {
                    case 0:
                        return string.Empty;
                    case 3600:
                        return "en timme";
                    case 7200:
                        return "två timmar";
                    case 10800:
                        return "tre timmar";
                    case 14400:
                        return "fyra timmar";
                    case 18000:
                        return "fem timmar";
                    case 21600:
                        return "sex timmar";
                    default:
                        // Seconds are floored to whole minutes. Under an hour shows a minute count
                        // (3590 gives 59); otherwise it shows hours:minutes with two-digit minutes
                        // (5400 gives 90 minutes, shown as 1:30).
                        double mins = System.Math.Floor(TargetFinishTime / 60);
                        if (mins < 60)
                        {
                            return mins.ToString() + " minuter";
                        }
                        else
                        {
                            return string.Format("{0}:{1:D2}", System.Math.Floor(mins / 60), System.Convert.ToInt32(mins % 60));
                        }
                }
            }
        }

        public string DisplayDuration
        {
            get {
                if (TotalDayCount == 0) { return string.Empty; }
                    // Plans longer than 27 days are shown in weeks rounded up, so 30 days gives 5
                    // weeks; 27 days or fewer are shown in days.
                    if (TotalDayCount > 27) {
                        return string.Format("{0} veckor", System.Math.Ceiling((double)TotalDayCount / 7));
                    }
                    else {
                        return string.Format("{0} dagar", TotalDayCount);
                    }
            }
        }

        public string DisplayPrice
        {
            get {
                if (PriceModelId == 0) {
                    return string.Empty;
                }
                else if (PriceInclVat == 0){
                    return "GRATIS";
                }
                else {
                    // Formats with two decimals in Swedish culture, which uses a comma as the
                    // decimal separator, then drops a ",00" ending: 199 gives 199 kr and 199.5
                    // gives 199,50 kr.
                    return PriceInclVat.ToString("F2", System.Globalization.CultureInfo.CreateSpecificCulture("sv-SE")).Replace(",00", "") + " kr";
                }
            }
        }

        public string DisplayDiscount
        {
            get {
                // Discount labels exist only for price models 2 to 6; every other model, including
                // 0 and 1, shows none.
                switch (PriceModelId)
                {
                    case 2:
                        return "gratis";
                    case 3:
                        return "halva priset";
                    case 4:
                        return "50 kr rabatt";
                    case 5:
                        return "100 kr rabatt";
                    case 6:
                        return "200 kr rabatt";
                    default:
                        return string.Empty;
                }
            }
        }

        public string OrgName { get; set; }
        public string LogoUrl
        {
            get {
                // Rebuilt on each read from ApiService.T3Url and OrganizationId.
                return $"{Services.ApiService.T3Url}/api/image/logo/{OrganizationId}";
            }
        }

        public bool IsNewOrg { get; set; }

        public bool HasDistance
        {
            get
            {
                return TargetDistance > 0;
            }
        }

        public bool IsFreeOfCharge
        {
            get
            {
                // Matches the case where DisplayPrice shows the free label: a price model is set
                // and the price is zero.
                return PriceModelId > 0 && PriceInclVat == 0;
            }
        }
    }
}
