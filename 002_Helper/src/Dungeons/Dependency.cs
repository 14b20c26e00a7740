/*
 * Groups dungeon blocks with two integer entrance lists; all three start empty and carry
 * NonSerialized, so serialization skips them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeons
{
    public class Dependency
    {
        [NonSerialized]
        public List<DungeonBlock> blocks = new List<DungeonBlock>();
        [NonSerialized]
        public List<int> entrances = new List<int>();
        [NonSerialized]
        public List<int> myEntrances = new List<int>();
    }
}
