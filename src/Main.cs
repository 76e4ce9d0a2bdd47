/*
 * Holds one program-wide static day count, which the settings loader fills.
 */
namespace Pro
{
    public class Main
    {
        public static int beforeAdmissionDays;
    }
}
