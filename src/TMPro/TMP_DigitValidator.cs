/**************************************************************
 * TMP_DigitValidator
 * Validates user text input preventing entry of non-digit characters.
 *************************************************************/
using System;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Accepts only the ASCII digits 0–9.
    /// </summary>
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function for allowing only digits
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text = text.Insert(pos, ch.ToString());
                pos += 1;
                return ch;
            }

            // (char)0 rejects the character and leaves pos unchanged.
            return (char)0;
        }
    }
}
