/*
 * Declares an empty internal class holding only a parameterless constructor.
 */
namespace CoreDesktop
{
    class SomeClass
    {
        public SomeClass()
        {
        }
    }
}
