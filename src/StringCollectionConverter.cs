/*
 * Turns a StringCollection into a single line of display text, joining its items with "; ".
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Collections.Specialized;

namespace redJSBuilder {
	public class StringCollectionConverter : IValueConverter {
		/// <summary>
		/// For example, a.js and b.js give "a.js; b.js", and an empty collection gives "".
		/// </summary>
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			StringCollection sc = (StringCollection)value;
			bool first = true;
			string r = "";
			foreach ( string s in sc )
			{
				string d = "; ";
				if ( first ) {
					first = false;
					d = "";
				}
				r += d + s;
			}
			return r;
		}
		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return null;
		}
	}
}
