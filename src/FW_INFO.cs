/*
 * Stores one fixed version number, set at construction; GetVersion returns it for index 0, and
 * other indices throw.
 */
using System;

namespace FAFWUpdateTool
{
    class FW_INFO
    {
        struct VERSION
        {
            public int Version;
        }

        private VERSION[] version = new VERSION[1];

        public FW_INFO()
        {
            version[0].Version = 40004;
        }

        public int GetVersion(int num)
        {
            return version[num].Version;
        }
    }
}
