/*
 * Defines an exception type that adds no members beyond Exception's, built only without arguments.
 */
using System;

namespace Redemption
{
    public class RedemptionException : Exception
    {
        public RedemptionException()
        {
        }
    }
}
