namespace DALBERA.Models
{
    /// <summary>
    /// The load of an outage section: the largest load measured and the load left after the
    /// smaller measurements are taken off it. Sums add each value.
    /// </summary>
    public class Powers
    {
        public double MaxLoad { get; set; }
        public double SectionLoad { get; set; }

        public Powers(double maxLoad, double sectionLoad)
        {
            MaxLoad = maxLoad;
            SectionLoad = sectionLoad;
        }

        public static Powers operator +(Powers a, Powers b)
        {
            return new Powers(a.MaxLoad + b.MaxLoad, a.SectionLoad + b.SectionLoad);
        }
    }
}
