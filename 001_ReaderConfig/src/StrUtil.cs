/*
 * Static byte and string helpers. Form1 uses them to log serial traffic and to split packed reply
 * bytes; the class also holds hex parsing, character-code and XOR checksum routines.
 */
using System;
using System.Linq;
using System.Text;

namespace ReaderConfig
{
    public class StrUtil
    {
        /// <summary>
        /// 字节数组转16进制字符串
        /// </summary>
        /// <param name="byteDatas"></param>
        /// <returns></returns>
        public static String ToHexStrFromByte(byte[] byteDatas)
        {
            // Each byte becomes two uppercase hex digits and a space, and Trim drops the final
            // space: {0x0A, 0xFF} gives "0A FF", and an empty array gives "".
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < byteDatas.Length; i++)
            {

                builder.Append(string.Format("{0:X2} ", byteDatas[i]));
            }
            return builder.ToString().Trim();
        }

        // 十六进制字符串转byte[]
        public static byte[] HexStrTobyte(string hexString)
        {
            // Spaces are removed first. An odd length gets a trailing space, so the last pair is a
            // single digit after Trim: "ABC" gives {0xAB, 0x0C}.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;


        }

        #region Ascll码
        public static string toASCII(string code)
        {
            char[] ss = code.ToCharArray();
            // temp starts as null, so an empty input returns null; otherwise concatenating onto
            // null acts like an empty string. "X" does not pad, so "A1" gives "4131".
            string temp = null;
            for (int i = 0; i < ss.Length; i++)
            {
                temp += ((int)ss[i]).ToString("X");
            }
            return temp;
        }
        #endregion

        #region XOR
        /// <summary>
        /// XOR
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte Get_CheckXor(byte[] data)
        {
            // Empty data returns 0x00; {0x01, 0x03} gives 0x02.
            byte result = 0x00;
            for (int i = 0, j = data.Length; i < j; i++)
            {
                result ^= data[i];
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 获取一个字节的高4位和低4位值
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int[] SeparatingHighAndLowBits(byte b)
        {
            int[] a = new int[2];
            // 0x1F gives {1, 15}. The high nibble is index 0, which matches the order value that
            // saveBtn_Click shifts left by 4.
            int high = (b & 0xf0) >> 4;
            int low = (b & 0x0f);
            a[0] = high;
            a[1] = low;
            return a;
        }
    }
}
