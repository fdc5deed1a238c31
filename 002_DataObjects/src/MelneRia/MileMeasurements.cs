namespace MelneRia
{
    //MilestoneMeasurements Class 
    public class MileMeasurements
    {
        /// <summary>
        ///     Creates a MilestoneMeasurements Object on Construction
        /// </summary>
        /// <param name="topPos">Position of the top edge of the shape</param>
        /// <param name="leftPos">Position of the left edge of the shape</param>
        /// <param name="heightMile">Height of the shape</param>
        public MileMeasurements(float topPos, float leftPos, float heightMile)
        {
            // Takes top before left. Values are stored as given, with no unit conversion or range
            // check.
            mileLeftPosition = leftPos;
            mileTopPosition = topPos;
            mileHeight = heightMile;
        }

        //FIELDS
        public float mileLeftPosition;
        public float mileTopPosition;
        public float mileHeight;
    }
}
