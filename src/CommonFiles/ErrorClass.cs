/*
 * Declares a two-member status enum with default numbering, so SUCCESS is 0 and FALSE is 1.
 */
namespace CommonFiles
{
    public class ErrorClass
    {
        public enum error
        {
            SUCCESS,
            FALSE
        }
    }


}
