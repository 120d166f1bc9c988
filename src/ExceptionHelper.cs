/*
 * Follows the InnerException chain recursively and returns the deepest exception, or the given one
 * when it has no inner exception.
 */
using System;

namespace SYDATO.Import.Common
{
    public class ExceptionHelper
    {
        public static Exception GetInnerException(Exception ex)
        {
            if (ex.InnerException != null)
            {
                return GetInnerException(ex.InnerException);
            }
            else
            {
                return ex;
            }
        }
    }
}
