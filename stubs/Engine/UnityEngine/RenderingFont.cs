// Stand-in of the Unity engine: Font and CharacterInfo, with a plain fixed advance per character.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0 }

    public struct CharacterInfo
    {
        public int advance;
    }

    public class Font : Object
    {
        HashSet<string> m_Requested = new HashSet<string>();

        public Font(string name)
        {
            this.name = name;
        }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            foreach (char c in characters)
            {
                m_Requested.Add(GlyphKey(c, size, style));
            }
        }

        // Only glyphs requested into the font texture are found, as in Unity.
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo();
            if (!m_Requested.Contains(GlyphKey(ch, size, FontStyle.Normal)))
            {
                return false;
            }
            // Wide (CJK) characters take a full em, the others 0.6 of it.
            info.advance = ch >= 0x2E80 ? size : (int)System.Math.Round(size * 0.6f);
            return true;
        }

        static string GlyphKey(char c, int size, FontStyle style)
        {
            return c + "/" + size + "/" + (int)style;
        }
    }
}
