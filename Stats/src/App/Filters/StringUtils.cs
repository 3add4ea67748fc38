using System;
using System.Collections;
using System.Text;

namespace App.Filters
{
    /// <summary>
    /// Splits strings into tokens and converts collections to strings.
    /// </summary>
    internal class StringUtils
    {
        /// <summary>
        /// Splits a string at any of the separator characters; empty tokens are dropped.
        /// </summary>
        internal static string[] Tokenize( string input, string separators )
        {
            return input.Split( separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries );
        }

        /// <summary>
        /// Splits a string at any of the separator characters that lies outside parentheses;
        /// empty tokens are dropped and each token is trimmed.
        /// </summary>
        internal static string[] SplitTopLevel( string input, string separators )
        {
            ArrayList tokens = new ArrayList();
            StringBuilder token = new StringBuilder();
            int depth = 0;
            foreach( char c in input )
            {
                if( depth == 0 && separators.IndexOf( c ) >= 0 )
                {
                    AddToken( tokens, token );
                    continue;
                }
                if( c == '(' ) depth++;
                else if( c == ')' ) depth--;
                token.Append( c );
            }
            AddToken( tokens, token );
            return (string[])tokens.ToArray( typeof( string ) );
        }

        private static void AddToken( ArrayList tokens, StringBuilder token )
        {
            string s = token.ToString().Trim();
            if( s.Length > 0 ) tokens.Add( s );
            token.Length = 0;
        }

        /// <summary>
        /// Splits key=value text into its entries, at semicolons and line breaks outside
        /// parentheses.
        /// </summary>
        internal static string[] Split( string input )
        {
            return SplitTopLevel( input, ";\r\n" );
        }

        /// <summary>
        /// The string form of each item of a collection.
        /// </summary>
        internal static string[] ToStringArray( ICollection collection )
        {
            string[] strings = new string[collection.Count];
            int i = 0;
            foreach( object o in collection )
            {
                strings[i++] = o == null ? null : o.ToString();
            }
            return strings;
        }
    }
}
