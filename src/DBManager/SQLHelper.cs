/*
 * Builds SQL text by substituting argument values into numbered placeholders such as %1, or into a
 * list placeholder %*, then rewrites comparisons against an empty string literal when the
 * connection name refers to an Oracle database. Every Extend overload ends by passing its text to
 * CheckNull. Non-date values go through Escape, which doubles single quotes so that a value stays
 * inside the quotes written in the template. The class holds no state, and
 * DBReader.IsOracleDatabase is its only outside call.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace DBManager
{
	/// <summary>
    /// SQLHelper 的摘要说明。
	/// </summary>
	public class SQLHelper
    {
        /// <summary>
        /// 替换is null 语句
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string CheckNull(string strDBName, string sql)
        {
            // Only Oracle text is rewritten, because Oracle stores an empty string as null, so a
            // comparison with '' would never match a row there.
            if (DBReader.IsOracleDatabase(strDBName))
            {
                string strTemp = sql.ToUpper();
                // The upper-cased copy only finds the first WHERE regardless of case. A WHERE at
                // position 0 is skipped, and everything after the first WHERE, subqueries
                // included, is rewritten.
                int index = strTemp.IndexOf("WHERE");
                if (index > 0)
                {
                    strTemp = sql.Substring(index);
                    // The lookahead stops a match when a third quote follows, so a literal that
                    // begins with an escaped quote, such as '''x', is left alone. For example,
                    // "WHERE a <> ''" becomes "WHERE a  is not null ".
                    strTemp = Regex.Replace(strTemp, "<[\\s]*>[\\s]*\\'\\'(?!\\')", " is not null ", RegexOptions.IgnoreCase);
                    
                    // This must run before the plain "=" rule, which would otherwise turn "!= ''"
                    // into "! is null ".
                    strTemp = Regex.Replace(strTemp, "![\\s]*=[\\s]*\\'\\'(?!\\')", " is not null ", RegexOptions.IgnoreCase);
                    strTemp = Regex.Replace(strTemp, "=[\\s]*\\'\\'(?!\\')", " is null ", RegexOptions.IgnoreCase);
                    // The text before WHERE is kept as given, and only the rewritten tail is
                    // appended to it.
                    sql = sql.Substring(0, index) + strTemp;
                }
                return sql;
            }
            else
            {
                return sql;
            }
        }

        /// <summary>
        /// 参数值转为文本，其中的单引号写成两个，值留在sql语句的引号之内
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private static string Escape(object p)
        {
            // Null arguments are not accepted, since ToString is called on the value itself. For
            // example, O'Neil becomes O''Neil.
            return p.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql)
        {
            return CheckNull(strDBName, sql);
        }


        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object p1)
        {
            // The template must put its own quotes around %1, since Escape adds none.
            return CheckNull(strDBName, sql.Replace("%1", Escape(p1)));
        }

        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object p1, object p2)
        {
            // Placeholders are replaced from the highest number down, the same order the list
            // overload uses.
            return CheckNull(strDBName, sql.Replace("%2", Escape(p2)).Replace("%1", Escape(p1)));
        }


        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object p1, object p2, object p3)
        {
            return CheckNull(strDBName, sql.Replace("%3", Escape(p3)).Replace("%2", Escape(p2)).Replace("%1", Escape(p1)));
        }



        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object p1, object p2, object p3, object p4)
        {
            return CheckNull(strDBName, sql.Replace("%4", Escape(p4)).Replace("%3", Escape(p3)).Replace("%2", Escape(p2)).Replace("%1", Escape(p1)));
        }

        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object p1, object p2, object p3, object p4, object p5)
        {
            return CheckNull(strDBName, sql.Replace("%5", Escape(p5)).Replace("%4", Escape(p4)).Replace("%3", Escape(p3)).Replace("%2", Escape(p2)).Replace("%1", Escape(p1)));
        }

        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="p5"></param>
        /// <param name="p6"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object p1, object p2, object p3, object p4, object p5, object p6)
        {
            return CheckNull(strDBName, sql.Replace("%6", Escape(p6)).Replace("%5", Escape(p5)).Replace("%4", Escape(p4)).Replace("%3", Escape(p3)).Replace("%2", Escape(p2)).Replace("%1", Escape(p1)));
        }

        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="px"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, ArrayList px)
        {

            // When %* is present, numbered placeholders are ignored and all items are joined into
            // one comma-separated list. For example, 5 and O'Neil give '5', 'O''Neil'.
            if (sql.IndexOf("%*") != -1)
            {
                StringBuilder strTemp = new StringBuilder();
                for (int i = 0; i < px.Count; i++)
                {
                    // No item may be null, because GetType is called on each one. A DateTime is
                    // written as yyyy-MM-dd HH:mm:ss instead of going through Escape.
                    if (px[i].GetType() == typeof(System.DateTime))
                    {
                        System.DateTime objTemp;

                        objTemp = (System.DateTime)px[i];
                        strTemp.Append("'");
                        strTemp.Append(objTemp.ToString("yyyy-MM-dd HH:mm:ss"));
                        strTemp.Append("', ");
                    }
                    else
                    {
                        strTemp.Append("'");
                        strTemp.Append(Escape(px[i]));
                        strTemp.Append("', ");
                    }

                }
                // This drops the trailing ", " after the last item. The list must hold at least
                // one item, because an empty list would make Remove start at -2 and throw.
                strTemp = strTemp.Remove(strTemp.Length - 2, 2);
                sql = sql.Replace("%*", strTemp.ToString());
            }
            else
            {
                // Going from the last index down replaces %10 before %1, so %1 cannot consume the
                // first two characters of %10.
                for (int i = px.Count - 1; i >= 0; i--)
                {
                    if (px[i].GetType() == typeof(System.DateTime))
                    {
                        System.DateTime objTemp;

                        objTemp = (System.DateTime)px[i];

                        // Unlike the %* branch, no quotes are added here, so the template must
                        // quote the placeholder.
                        sql = sql.Replace("%" + (i + 1).ToString(), objTemp.ToString("yyyy-MM-dd HH:mm:ss"));

                    }
                    else
                    {
                        sql = sql.Replace("%" + (i + 1).ToString(), Escape(px[i]));
                    }
                }

            }

            return CheckNull(strDBName, sql);
        }

        /// <summary>
        /// 替换sql语句中的参数
        /// </summary>
        /// <param name="strDBName">数据库连接名</param>
        /// <param name="sql"></param>
        /// <param name="px"></param>
        /// <returns></returns>
        public static string Extend(string strDBName, string sql, object[] px)
        {
            // A null array means no placeholders are filled, and only the empty-string rewrite is
            // applied.
            if (px == null)
                return Extend(strDBName, sql);
            // The array's items are copied into an ArrayList so that both input forms share one
            // code path.
            return Extend(strDBName, sql, new ArrayList(px));
        }
	}
}
