/*
 * Holds a dictionary from string keys to VMPart lists, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace VMModelContainer
{
    public class RevTree {
        public Dictionary<string, List<VMPart>> rTree;
        private string cur = "";

        public RevTree()
        {
            rTree = new Dictionary<string, List<VMPart>>();
        }
    }
}
