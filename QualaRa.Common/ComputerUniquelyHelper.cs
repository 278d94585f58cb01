using System;

namespace QualaRa.Common
{
    public static class ComputerUniquelyHelper
    {
        /// <summary>
        /// A new id on every call; the caller keeps the first one.
        /// </summary>
        public static string GenerateUniquelyId()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
