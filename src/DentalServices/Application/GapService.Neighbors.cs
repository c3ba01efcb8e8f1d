namespace DentalServices.Application
{
    public static partial class GapService
    {
        /// <summary> Whether a tooth of the jaw stands distally of the given one in its quadrant. </summary>
        public static bool HasDistalNeighbor(int toothNumber, List<int> toothNumbersInJaw)
            => GetDistalNeighbor(toothNumber, toothNumbersInJaw) != null;

        /// <summary> Whether a tooth of the jaw stands mesially of the given one, across the midline if need be. </summary>
        public static bool HasMesialNeighbor(int toothNumber, List<int> toothNumbersInJaw)
            => GetMesialNeighbor(toothNumber, toothNumbersInJaw) != null;
    }
}
