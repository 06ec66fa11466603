using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Security;

using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;

using MimeTypes;

using Staticlink.Cms.Database;
using Staticlink.Cms.Models;
using Staticlink.Cms.Models.Settings;

using Trellis.Extensions;
using Trellis.Models;
using Trellis.Services.Utilities;

namespace Trellis.Services {
	public partial class CmsService : ICmsService {

		//------ Private Methods

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <param name="column">The column.</param>
		/// <param name="parseValue">The parse value.</param>
		/// <returns>System.Object.</returns>
		private object GetValue(ColumnInfo column, string parseValue) {
			string type = column.Type;

			// "Reflect" names are dotted paths; the last two segments name the table (by its
			// single name) and the column whose stored type decides the conversion. If the table
			// name is unknown, type stays "Reflect" and no case matches, so null is returned.
			if (column.Type.Equals("Reflect")) {
				var split = column.Name.Split(new[] { '.' });
				var length = split.Count();

				if (length > 1) {
					var tableSingleName = split[length - 2];
					var table = cmsDatabase_.GetTableName(tableSingleName);
					if (!string.IsNullOrEmpty(table)) {
						type = cmsDatabase_.GetColumnType(table, split[length - 1]);
					}
				}
			} else if (column.Type.Equals("Reference")) {
				type = column.ReferenceFieldType.ToString();
			}

			object value = null;
			// Returns null when the type is unlisted or the text does not parse for numbers and
			// dates; callers treat null as "skip this value" and add no parameter.
			switch (type) {
				case "Int":
					int iValue;
					if (int.TryParse(parseValue, out iValue)) {
						value = iValue;
					}
					break;
				case "Money":
					decimal dValue;
					if (decimal.TryParse(parseValue, out dValue)) {
						value = dValue;
					}
					break;
				case "Float":
					float fValue;
					if (float.TryParse(parseValue, out fValue)) {
						value = fValue;
					}
					break;
				case "SelectList":
				case "Memo":
				case "MemoFixedLength":
				case "String":
					value = parseValue.ToString();
					break;
				case "Date":
				case "DateTime":
					DateTime dateValue;
					if (DateTime.TryParse(parseValue, out dateValue)) {
						value = dateValue;
					}
					break;
				case "Bit":
					// Any text other than "Ja" or "1" becomes false, so a bit value is never null.
					if (parseValue.Equals("Ja") || parseValue.Equals("1")) {
						value = true;
					} else {
						value = false;
					}
					break;
			}

			return value;
		}

		/// <summary>
		/// Makes the filter clause.
		/// Makes the filter or where clause to be run when fetching items from an endpoint.
		/// </summary>
		/// <param name="filter">The filter.</param>
		/// <param name="tableInfo">The table information.</param>
		/// <param name="filterDictionary">The parsed filter fields.</param>
		/// <param name="paramStringBuilder">The where clause being built.</param>
		/// <param name="paramValues">The parameter values.</param>
		/// <param name="paramCount">The parameter count.</param>
		private void MakeFilter(string filter, TableInfo tableInfo, Dictionary<string, FilterField> filterDictionary, StringBuilder paramStringBuilder, List<object> paramValues, ref int paramCount) {
			// A filter like "A=1.AND.B<>2" yields two fields. Each item is tried with "=" first;
			// only when that does not give exactly two parts is "<>" used and the field marked as
			// an exclusion. An item that gives two parts neither way is skipped.
			var filters = filter.Split(new[] { ".AND." }, StringSplitOptions.None);

			foreach (var filterItem in filters) {
				string[] parameters = filterItem.Split(new[] { "=" }, StringSplitOptions.None);
				bool exclude = false;
				if (parameters.Length != 2) {
					parameters = filterItem.Split(new[] { "<>" }, StringSplitOptions.None);
					exclude = true;
				}
				if (parameters.Length != 2) {
					continue;
				}

				var key = parameters[0].Trim();
				var value = parameters[1].Trim();
				// A key repeated in the filter throws, since Add rejects duplicate keys.
				filterDictionary.Add(key, new FilterField {
					Exclude = exclude,
					Value = value,
				});
			}

			// Parameter numbers continue from the incoming paramCount, so earlier placeholders
			// keep their numbers and each @n matches paramValues at the same position.
			var firstCount = paramCount;

			foreach (var filterField in filterDictionary) {
				var key = filterField.Key;
				var column = tableInfo.Columns.FirstOrDefault(j => j.Name.Equals(key));

				var value = column != null ? GetValue(column, filterField.Value.Value) : null;

				if (value != null) {
					paramValues.Add(value);

					// With start 0 and two fields the result is "A=@0 AND B<>@1". A field with no
					// column, or whose value converts to null, is skipped and adds no " AND ".
					if (paramCount > firstCount) {
						paramStringBuilder.Append(" AND ");
					}
					paramStringBuilder.Append(filterField.Key);

					if (filterField.Value.Exclude) {
						paramStringBuilder.Append("<>");
					} else {
						paramStringBuilder.Append("=");
					}

					paramStringBuilder.Append("@" + paramCount);
					paramCount++;
				}
			}
		}

		/// <summary>
		/// Appends the hidden values to filter.
		/// </summary>
		/// <param name="tableInfo">The table information.</param>
		/// <param name="paramStringBuilder">The where clause being built.</param>
		private void AppendHiddenValuesToFilter(TableInfo tableInfo, StringBuilder paramStringBuilder, List<object> paramValues, ref int paramCount) {
			var whereClause = new StringBuilder();
			// The clause is built into a separate builder with a copy of the counter, so " AND "
			// and the clause are appended only when at least one parameter was added.
			int whereClauseParamCount = paramCount;
			MakeHiddenValuesWhereClause(tableInfo, whereClause, paramValues, ref whereClauseParamCount);
			if (whereClauseParamCount > paramCount) {
				// The clause so far may be OR-joined search terms, so it is bracketed before the AND.
				paramStringBuilder.Insert(0, "(").Append(")");
				paramStringBuilder.Append(" AND ");
				paramStringBuilder.Append(whereClause.ToString());
				paramCount = whereClauseParamCount;
			}
		}

		/// <summary>
		/// Makes the hidden values where clause.
		/// </summary>
		/// <param name="tableInfo">The table information.</param>
		/// <param name="whereClause">The where clause.</param>
		private void MakeHiddenValuesWhereClause(TableInfo tableInfo, StringBuilder whereClause, List<object> paramValues, ref int paramCount) {
			// HideValues is a comma list; each value becomes an equality, and all of them are
			// OR-ed inside NOT (...), so a row matching any hidden value is excluded.
			var hideableColumns = tableInfo.Columns.Where(i => i.HideValues != null);
			if (hideableColumns.Any()) {
				var firstCount = paramCount;

				whereClause.Append(" NOT (");

				foreach (var c in hideableColumns) {
					var values = c.HideValues.Split(new[] { ',' });
					foreach (var v in values) {
						var value = GetValue(c, v);

						if (value != null) {
							paramValues.Add(value);

							// Only kept values are joined, so a value that does not convert
							// leaves no stray " OR ".
							if (paramCount > firstCount) {
								whereClause.Append(" OR ");
							}
							whereClause.Append(c.Name + "=");
							whereClause.Append("@" + paramCount);
							paramCount++;
						}
					}
				}

				whereClause.Append(")");
			}
		}

		/// <summary>
		/// Makes the search filter.
		/// </summary>
		/// <param name="tableInfo">The table information.</param>
		/// <param name="filter">The filter.</param>
		private string MakeSearchFilter(TableInfo tableInfo, string filter, ref int paramCount, List<object> paramValues) {
			var whereClauseSb = new StringBuilder();
			// Searched columns are the table's own string columns plus Reference and Reflect
			// columns whose target column is a string type.
			var columns = tableInfo.Columns.Where(i => CmsTypes.Strings.Contains(i.Type)).Select(i => i.Name).ToList();

			foreach (var c in tableInfo.Columns.Where(i => i.Type == "Reference")) {
				var table = c.ReferenceTable.Name;
				var cType = cmsDatabase_.GetColumnType(table, c.ReferenceTable.Column);
				if (CmsTypes.Strings.Contains(cType)) {
					var column = c.ReferenceTable.SingleName + "." + c.ReferenceTable.Column;
					columns.Add(column);
				}
			}

			foreach (var c in tableInfo.Columns.Where(i => i.Type == "Reflect")) {
				var columnReferenceSplit = c.Name.Split(new[] { '.' });
				var columnReferenceSplitCount = columnReferenceSplit.Count();

				if (columnReferenceSplitCount > 1) {
					var tableSingleName = columnReferenceSplit[columnReferenceSplitCount - 2];
					var table = cmsDatabase_.GetTableName(tableSingleName);
					if (!string.IsNullOrEmpty(table)) {
						var cType = cmsDatabase_.GetColumnType(table, columnReferenceSplit[columnReferenceSplitCount - 1]);
						if (CmsTypes.Strings.Contains(cType)) {
							columns.Add(c.Name);
						}
					}
				}
			}

			var length = columns.Count();
			var i = 0;

			// Only the text after the first "=" is searched; with no "=", IndexOf gives -1 and the
			// whole filter is used.
			var filterSplit = filter.Substring(filter.IndexOf("=") + 1);
			foreach (var c in columns) {
				// Every column gets its own parameter holding the same search text, so a term
				// across three columns adds three values.
				whereClauseSb.Append(c + ".Contains(@" + paramCount++ + ")");

				paramValues.Add(filterSplit);

				i++;
				if (i < length) {
					whereClauseSb.Append(" OR ");
				}
			}

			return whereClauseSb.ToString();
		}
	}
}
