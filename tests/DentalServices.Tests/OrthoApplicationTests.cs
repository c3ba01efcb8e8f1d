/*
 * Tests the orthodontic helpers that need no backend. It checks which teeth lie in a gap and how
 * per-tooth gap settings become interval restrictions between segmented teeth. It also checks how
 * an Rx form is converted into the protocol message.
 */
using DentalData;
using DentalData.SolverenOrtho.Model;
using DentalServices.Application;
using Solveren.Rpc.Exoortho.V1;

namespace DentalServices.Tests;

public class OrthoApplicationTests
{
    static List<Tooth> Jaw(params int[] segmented)
    {
        var jaw = new Jaw();
        foreach (var number in new[] { 11, 12, 13, 14, 21, 22 })
        {
            var tooth = new Tooth(number);
            if (segmented.Contains(number))
                tooth.AddPart(new ToothPart(ToothPartType.DigitalFullSegmented, IntPtr.Zero));
            jaw.AddTooth(tooth);
        }
        return [.. jaw.Teeth];
    }

    static RxTooth Gap(OrthoGapMode mode, double? userSize = null) => new()
    {
        GapModeSettings = new() { SelectedMode = mode, IsGapSizeSetByUser = userSize != null, GapSize = userSize ?? 0 }
    };

    [Fact]
    public void ToothNumbersInGap()
    {
        Assert.Equal([14, 15], GapService.GetToothNumbersInGap(16, 13));
        Assert.Equal([12, 11, 21, 22], GapService.GetToothNumbersInGap(13, 23));
        // Only teeth strictly between the two are returned, so the neighbours 11 and 21 give none.
        Assert.Empty(GapService.GetToothNumbersInGap(11, 21));
    }

    [Fact]
    public void IntervalRestrictionsSpanTheSegmentedNeighbours()
    {
        var restrictions = GapService.GenerateIntervalRestrictions(Jaw(11, 13, 14, 21, 22), new()
        {
            [12] = Gap(OrthoGapMode.LeaveSpecific),
            [21] = Gap(OrthoGapMode.Keep, 2.0),
            [14] = Gap(OrthoGapMode.Close),
            [15] = Gap(OrthoGapMode.Close),
        });

        Assert.Equal(2, restrictions.Count);
        var leave = restrictions.Single(r => r.Type == IntervalRestrictionType.IntervalRestrictionLeaveSpecific);
        // The gap at the unsegmented tooth 12 is bounded by its segmented neighbours 13 and 11;
        // 6.5 is the size the service sets when the user gave none.
        Assert.Equal((13, 11, 6.5), (leave.FirstToothId.Fdi, leave.SecondToothId.Fdi, leave.Value));
        var keep = restrictions.Single(r => r.Type == IntervalRestrictionType.IntervalRestrictionMaintain);
        // The kept gap at 21 runs from 11 to 22 with the user's size of 2.0, and the two close
        // gaps add no restriction.
        Assert.Equal((11, 22, 2.0), (keep.FirstToothId.Fdi, keep.SecondToothId.Fdi, keep.Value));

        var clash = Assert.Throws<GapMergeIncompatibleTypesException>(() => GapService.GenerateIntervalRestrictions(Jaw(11, 14),
            new() { [12] = Gap(OrthoGapMode.Close), [13] = Gap(OrthoGapMode.LeaveSpecific, 1.0) }));
        // The neighbouring unsegmented teeth 12 and 13, set to close and leave-specific, cannot be
        // merged into one gap; the exception names both teeth.
        Assert.Equal([12, 13], clash.Gap1Fdis);
    }

    [Fact]
    public void RxFormIsConvertedToTheProtocol()
    {
        var form = new RxForm();
        var rx = form.SolverenArtRx;
        rx.Version = "2";
        rx.General.PatientName = "Jane Roe";
        rx.General.AlignmentEngine = RxAlignmentEngine.Default;
        rx.Lab.ExocadUser = "lab-user";
        rx.Patient.DateOfBirth = new DateTime(1990, 5, 17);
        rx.Patient.Gender = RxGender.Female;
        rx.Jaw.Upper[11] = new RxTooth { Crown = true, ToothIntegrity = RxToothIntegrity.Whole, AdditionalData = { ["note"] = "x", ["count"] = 2 } };
        rx.AdditionalData["urgent"] = true;

        var data = RxDataConverter.ConvertRxFormModelToProtoFormat(form);

        // The lab user lands in a field with another name, and the engine goes into the additional
        // fields as text.
        Assert.Equal(("2", "Jane Roe", "lab-user"), (data.Version, data.General.PatientName, data.Lab.WelnodorUser));
        Assert.Equal("default", data.General.AdditionalFields["fiposEngine"].Str);
        // The birth date becomes year-month-day text, and the gender becomes lower-case text.
        Assert.Equal(("1990-05-17", "female"), (data.Patient.DateOfBirth, data.Patient.Gender));
        var tooth = data.Jaw.Upper.Teeth.Single();
        Assert.Equal((11, true, "whole", "x", 2), (tooth.ToothId, tooth.Crown, tooth.ToothIntegrity, tooth.AdditionalFields["note"].Str, tooth.AdditionalFields["count"].Int));
        Assert.Empty(data.Jaw.Lower.Teeth);
        Assert.True(data.AdditionalFields["urgent"].Boolean);
        // Additional data keeps each value's type, and the converter adds a created entry of its
        // own.
        Assert.True(data.AdditionalFields.ContainsKey("created"));

        rx.AdditionalData["bad"] = 1.5f;
        // A float in the additional data is refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => RxDataConverter.ConvertRxFormModelToProtoFormat(form));
    }
}
