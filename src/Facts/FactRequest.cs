/*
 * Declares an empty abstract base class whose protected constructor allows construction only
 * through derived classes.
 */
namespace RalvoNor.Addin.Excel.Facts
{
    public abstract class FactRequest
    {
        protected FactRequest()
        {
        }
    }
}
