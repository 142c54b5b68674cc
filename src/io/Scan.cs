/*
 * Declares an empty class whose constructor's catch calls Debugger.Break, stopping in an attached
 * debugger.
 */
using System;

namespace com.galnotia.sw.core.system.io
{
    public class Scan : BaseClass
    {
        public Scan()
        {
            try
            {

            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
            }
            finally
            {

            }
        }
    }
}
