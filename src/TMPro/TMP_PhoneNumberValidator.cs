/**************************************************************
 * TMP_PhoneNumberValidator
 * Validates user text input ensuring proper format is being used.
 *************************************************************/
using System;
using UnityEngine;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom text input validation function for allowing only digits
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");
            // Any non-digit returns char 0 and leaves text and pos untouched. A digit is always
            // appended at the end of the text, whatever pos was passed in.
            if (ch >= '0' && ch <= '9') // Digits are OK
            {
                int length = text.Length;
                // Only the pass where i equals the current length changes the text. Every pass
                // overwrites pos, so pos ends as the value set by the last case reached. Typing
                // 5551234567 into an empty field builds "(555) 123-4567" with pos 14.
                for (int i = 0; i < length + 1; i++)
                {
                    switch (i)
                    {
                        case 0:
                            // An empty field gets the opening bracket along with the first digit,
                            // so the text becomes "(" plus the digit with pos 2.
                            if (i == length) text = "(" + ch;
                            pos = 2;
                            break;
                        case 1:
                            if (i == length) text = text + ch;
                            pos = 2;
                            break;
                        case 2:
                            if (i == length) text = text + ch;
                            pos = 3;
                            break;
                        case 3:
                            // The third area-code digit also closes the bracket and adds the
                            // space, taking the length from 3 to 6.
                            if (i == length) text = text + ch + ") ";
                            pos = 6;
                            break;
                        case 4:
                            // This case covers a text of length 4, which lacks the closing
                            // bracket, by inserting ") " before the digit. Case 9 does the same
                            // for a missing dash.
                            if (i == length) text = text + ") " + ch;
                            pos = 7;
                            break;
                        case 5:
                            if (i == length) text = text + " " + ch;
                            pos = 7;
                            break;
                        case 6:
                            if (i == length) text = text + ch;
                            pos = 7;
                            break;
                        case 7:
                            if (i == length) text = text + ch;
                            pos = 8;
                            break;
                        case 8:
                            if (i == length) text = text + ch + "-";
                            pos = 10;
                            break;
                        case 9:
                            if (i == length) text = text + "-" + ch;
                            pos = 11;
                            break;
                        case 10:
                            if (i == length) text = text + ch;
                            pos = 11;
                            break;
                        case 11:
                            if (i == length) text = text + ch;
                            pos = 12;
                            break;
                        case 12:
                            if (i == length) text = text + ch;
                            pos = 13;
                            break;
                        case 13:
                            if (i == length) text = text + ch;
                            pos = 14;
                            break;
                        // When the text is already 14 or more characters long, no case appends.
                        // Pos stays at 14 from case 13 and the text is unchanged.
                        default:
                            break;
                    }
                }
                // The digit is returned even when nothing was appended.
                return ch;
            }

            return (char)0;
        }
}
}
