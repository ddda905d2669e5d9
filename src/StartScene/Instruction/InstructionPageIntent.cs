/*
 * Data handed to a page's SetIntent: a pattern index and a slide-in direction.
 */
using UnityEngine;

namespace StartScene.Instruction
{
    public class InstructionPageIntent
    {
        public int m_PatternID;
        public int m_FadeInDirection;
    }


}
