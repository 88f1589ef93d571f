/*
 * Plain data holder pairing a string Name with a string Value.
 */
namespace ItsATrap
{
    public class ExceptionGridModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
