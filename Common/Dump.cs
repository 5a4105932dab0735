/*
 * Holds a process-wide list and title that start empty rather than null on first use.
 */
using System.Collections.Generic;

namespace Common
{
    public static class Dump
    {
        public static List<object> batchList;
        public static string batchTitle;

        static Dump()
        {
            batchList = new List<object>();
            batchTitle = "";
        }
    }
}
