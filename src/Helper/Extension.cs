/*
 * Provides extension methods for building random uppercase strings, for saving an exception as a
 * Log_Exception row through the shared Repository.dbConnection context, and for replacing spaces,
 * some symbols and Turkish letters in text.
 */
using System;
using System.Data.Objects;
using System.Linq;
using System.Text;
using E_CommerceLib.Model;
using E_Commerce.Data;


namespace E_CommerceLib.Helper
{
    public static class Extension
    {
        /// <summary>
        /// Parses size on every loop pass, so a non-numeric value throws FormatException and "0"
        /// returns an empty string. Each character code is floor(26 * NextDouble() + 65), which
        /// ranges from 65 to 90 ('A' to 'Z'). For example, a NextDouble of 0.5 gives 78, the letter
        /// 'N'.
        /// </summary>
        public static string ToStringRandom(this string size)
        {
            StringBuilder builder = new StringBuilder();            
            Random random = new Random();
            char ch;
            for (int i = 0; i < int.Parse(size); i++)
            {
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }
            return builder.ToString();
        }
        public static void Log(this Exception exception, string title)
        {
            // Any failure while saving the log is caught and dropped, so calling Log never throws
            // back to the caller.
            try
            {
                var db = Repository.dbConnection;
                var log = new Log_Exception();
                log.Title = title;
                log.InnerException = "";
                log.Message = exception.Message;
                log.Source = exception.Source;
                log.StackTrace = exception.StackTrace;
                db.Log_Exception.AddObject(log);
                db.SaveChanges();
            }
            catch (Exception){}
        }
        public static string SafeText(this string text)
        {
            // Only the lowercase forms of the Turkish letters are mapped, so "Çok ucuz?" becomes
            // "Çok-ucuz-".
            text=text.Replace(" ","-");
            text=text.Replace("*","-");
            text=text.Replace("?","-");
            text = text.Replace("ç", "c");
            text = text.Replace("ğ", "g");
            text = text.Replace("ı", "i");
            text = text.Replace("ö", "o");
            text = text.Replace("ü", "u");
            text = text.Replace("ş", "s");
            return text;
        }
    }
}
