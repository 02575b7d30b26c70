/*
 * Keeps a list of string-array entries, a parallel list of integer states, and a maximum size of
 * 1024.
 */
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Security.Cryptography;

namespace ZalroNor
{
    public class CacheStack
    {
        private List<string[]> stackList = new List<string[]>();
        private List<int> stackStates = new List<int>();
        private int stackMaxSize = 1024;
    }
}
