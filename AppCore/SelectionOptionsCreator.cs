/*
 * Declares an empty class whose only constructor takes no arguments and does nothing.
 */
namespace AppCore
{
    public class SelectionOptionsCreator
    {
        public SelectionOptionsCreator()
        {
        }
    }
}
