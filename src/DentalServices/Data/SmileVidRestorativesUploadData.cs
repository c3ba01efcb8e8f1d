/*
 * Carries the upper and lower gingiva parts and the restorative tooth parts of one upload, and
 * renders them as a single session-info text.
 */
using System.Collections.Generic;
using System.Linq;

namespace DentalServices.Data
{
    public class SmileVidRestorativesUploadData
    {
        public DentalData.ToothPart UpperGingiva { get; set; }
        public DentalData.ToothPart LowerGingiva { get; set; }

        public List<DentalData.ToothPart> Restoratives
        {
            get;
            set;
        } = new List<DentalData.ToothPart>();

        public virtual string GetSessionInfoStringThatDescribeRestoratives()
        {
            string tps_string = DentalData.ToothPart.GenerateSessionInfoConsolidatedStringForListOfToothParts(this.Restoratives?.ToList());
            // The null-conditional reads keep a missing gingiva from throwing; it renders as
            // LowerGingiva="-". A null Restoratives list is passed on as null.
            return $"LowerGingiva=\"{this.LowerGingiva?.PartType}-{this.LowerGingiva?.ToothNumberString}\", UpperGingiva=\"{this.UpperGingiva?.PartType}-{this.UpperGingiva?.ToothNumberString}\", RestorativeTeeth=\"{tps_string}\"";
        }
    }
}
