/*
 * Holds only public fields and no behavior, so any code that fills an enemy entry sets each field
 * directly.
 */
using UnityEngine;
using System;

namespace CalriVex
{
    public class EnemyData
    {
        public Guid guid;
        public string strName;
        public ushort wLevel;
        public ushort wMilitaryRank;
        public byte cSex;
        public ushort wRank;
        public uint dwFight;
        public ushort wVip;
        public uint fightMili;
    }
}
