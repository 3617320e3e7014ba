namespace QuavoVik.Presentation.Dialogs.GateAdjustment
{
    using System;

    /// <summary>
    /// Gate adjuskement calculation
    /// </summary>
    internal class GateAdjustmentCalculation
    {
        /// <summary>
        /// Gets the default home offset
        /// </summary>
        public double DefaultHomeOffset { get; private set; }

        /// <summary>
        /// Gets the default measured distance
        /// </summary>
        public double DefaultMeasuredDistance { get; private set; }

        /// <summary>
        /// Gets the radians per mm
        /// </summary>
        public double RadiansPerMm { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GateAdjustmentCalculation"/> class
        /// </summary>
        /// <param name="nominalDiameter">the nominal diameter</param>
        public GateAdjustmentCalculation(int nominalDiameter)
        {
            // Throws ArgumentException for any diameter not listed.
            InitValues(nominalDiameter);
        }

        /// <summary>
        /// Init the values depending on the nominal diameter
        /// </summary>
        /// <param name="nominalDiameter">the nominal diameter</param>
        private void InitValues(int nominalDiameter)
        {
            // These per-size constants are used as given; diameters 63 and 100 share the same
            // values.
            switch (nominalDiameter)
            {
                case 63:
                    DefaultHomeOffset = 0.084;
                    DefaultMeasuredDistance = 51.5;
                    RadiansPerMm = 0.0213;
                    break;
                case 100:
                    DefaultHomeOffset = 0.084;
                    DefaultMeasuredDistance = 51.5;
                    RadiansPerMm = 0.0213;
                    break;
                case 160:
                    DefaultHomeOffset = 0.084;
                    DefaultMeasuredDistance = 45;
                    RadiansPerMm = 0.0181;
                    break;
                case 200:
                    DefaultHomeOffset = 0.084;
                    DefaultMeasuredDistance = 40;
                    RadiansPerMm = 0.015;
                    break;
                case 250:
                    DefaultHomeOffset = 0.084;
                    DefaultMeasuredDistance = 50;
                    RadiansPerMm = 0.0122;
                    break;
                case 320:
                    DefaultHomeOffset = 0.0421;
                    DefaultMeasuredDistance = 60;
                    RadiansPerMm = 0.0122;
                    break;
                case 350:
                    DefaultHomeOffset = 0.0421;
                    DefaultMeasuredDistance = 61;
                    RadiansPerMm = 0.0096;
                    break;
                default:
                    throw new ArgumentException("Nominal Diameter is not supported");
            }
        }

        /// <summary>
        /// Calculates the measured distance minimum value for validation
        /// </summary>
        /// <param name="homeOffset">the home offset</param>
        /// <returns>the measured distance minimum value</returns>
        public double CalculateMeasuredDistanceMin(double homeOffset)
        {
            // Tolerance is ±1.5 mm around the default distance, shifted by the home-offset
            // difference converted to mm. E.g. for 200 with offset 0.099: 40 - 1.5 - 0.015/0.015 =
            // 37.5.
            return DefaultMeasuredDistance - 1.5 - ((homeOffset - DefaultHomeOffset) / RadiansPerMm);
        }

        /// <summary>
        /// Calculates the measured distance maximum value for validation
        /// </summary>
        /// <param name="homeOffset">the home offset</param>
        /// <returns>the measured distance maximum value</returns>
        public double CalculateMeasuredDistanceMax(double homeOffset)
        {
            // The upper bound uses the same shift; for 200 with offset 0.099 it is 40 + 1.5 - 1 =
            // 40.5.
            return DefaultMeasuredDistance + 1.5 - ((homeOffset - DefaultHomeOffset) / RadiansPerMm);
        }

        /// <summary>
        /// Calaculates the home offset adaptation.
        /// </summary>
        /// <param name="homeOffset">the home offset</param>
        /// <param name="measuredDistance">the measured distance</param>
        /// <returns>the adapted home offset</returns>
        public double CalculateHomeOffsetAdaptation(double homeOffset, double measuredDistance)
        {
            // Converts the distance error to radians, e.g. for 200 with offset 0.084 and distance
            // 39: 0.084 - 1 * 0.015 = 0.069.
            return homeOffset - ((DefaultMeasuredDistance - measuredDistance) * RadiansPerMm);
        }
    }
}
