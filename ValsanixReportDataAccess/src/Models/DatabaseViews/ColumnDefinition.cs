/*
 * Holds one view column's name and the CLR type mapped from its SQL type.
 */
using System;

namespace Valsanix.Report.DataAccess.Models.DatabaseViews
{
    public class ColumnDefinition
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }
}
