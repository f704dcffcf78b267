/*
 * Turns flat records into a cross-tab DataTable: one row per distinct row key, one double column
 * per distinct column key named with a prefix, and in each cell the sum of the value field for
 * that pair (the generic list version can also average). A list of objects is read through
 * reflection on property names. A DataTable goes through the extension method, which converts its
 * Int64 and non-double columns in place and then calls one typed worker chosen by the key column
 * types. Every builder collects distinct keys, creates columns, fills rows, then optionally
 * appends a total row and after it a horizontal total column, which therefore also covers the
 * total row. Cell and total-row figures are rounded to two decimals by formatting and reparsing in
 * the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Data;

namespace WelvoRix
{
    /// <summary>
    /// Holds only static builders with no shared state, so each call works on a DataTable it
    /// creates itself, apart from the input conversions the extension method applies to its source.
    /// </summary>
    public static class clsPivotLinq
    {
       
        
        /// <summary>
        /// Reads Columna, Fila and Valor as property names on each item's runtime type, so a name
        /// with no matching property makes GetProperty return null and the next GetValue throws
        /// NullReferenceException. Operacion is compared case-sensitively with "SUM" and "AVG" and
        /// drives the cells, the total row and the horizontal column. The caller's items are
        /// modified: null row keys are overwritten with "".
        /// </summary>
        public static DataTable ConstruirTablaDinamica<T>(List<T> lista, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true,string prefijo="C_",string Operacion="SUM")
        {
            // Restart zeroes the running watch, so the time reported at the end covers everything
            // from here to the console line.
            Stopwatch timer = new Stopwatch();
            timer.Start();
            timer.Restart();

            // Items whose row-key property is null get "" written back into the caller's objects,
            // so they form one blank row key. The property must accept a string, or SetValue
            // throws ArgumentException.
            var listaNULL = lista.Where(x => x.GetType().GetProperty(Fila).GetValue(x, null) == null).ToList();
            if (listaNULL.Count > 0)
            {
                foreach (var x in listaNULL)
                    x.GetType().GetProperty(Fila).SetValue(x, "");
            }


            // Keys are boxed objects compared with Equals, so equal numbers merge. ListFila is
            // read after the null replacement, so "" is one of its keys whenever any row key was
            // null.
            var ListColumna = lista.Select(x => x.GetType().GetProperty(Columna).GetValue(x, null)).Distinct().ToList();
            var ListFila = lista.Select(x => x.GetType().GetProperty(Fila).GetValue(x, null)).Distinct().ToList();
            double DatoCelda = 0;

            // Items whose value text is empty are dropped before aggregation. ToString is called
            // on each value here, so every item must have a non-null value.
            var Filtrada = lista
                     .Where(x => !string.IsNullOrEmpty(x.GetType().GetProperty(Valor).GetValue(x, null).ToString()))
                     .ToList();



            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            // The first column holds the row key typed as string, whatever type the property has.
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            // OrderBy on object keys uses the default comparer, so all column keys must be
            // mutually comparable, for example all of one IComparable type. With the default
            // prefix, keys 3, 1 and 2 give columns C_1, C_2, C_3 in that order.
            foreach (var Col in ListColumna.OrderBy(x => x))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);

            }

            // Row keys are sorted the same way, so data rows come out in ascending key order, and
            // the total row follows them.
            var Meses = ListFila.OrderBy(x => x);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;

                // Items are matched to the row by comparing ToString text, so keys of different
                // types with equal text end up in one row.
                var FiltradaMes = Filtrada.Where(x => x.GetType().GetProperty(Fila).GetValue(x, null).ToString() == Mes.ToString()).ToList();
                // Grouping yields only the column keys that occur in this row. Columns with no
                // items for this row stay DBNull until the fill pass below.
                foreach (var Col in FiltradaMes.GroupBy(x => x.GetType().GetProperty(Columna).GetValue(x, null)))
                {
                    if (Operacion=="SUM")
                        DatoCelda = Col.Sum(x => Convert.ToDouble(x.GetType().GetProperty(Valor).GetValue(x, null)));

                    if (Operacion == "AVG")
                        DatoCelda = Col.Average(x => Convert.ToDouble(x.GetType().GetProperty(Valor).GetValue(x, null)));

                    // Formatting with "N2" and parsing back rounds the figure to two decimals in
                    // the current culture. For example, under an English culture 1234.5678 becomes
                    // "1,234.57" and parses back to 1234.57.
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }

                dt.Rows.Add(nueva);

            }

            // Every DBNull cell becomes 0, because the total row reads cells with Field<double>,
            // which throws on DBNull. The try/catch lets the loop continue if a column rejects the
            // 0.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    if (row.IsNull(column.ColumnName))
                    {
                        try
                        {
                            row[column.ColumnName] = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }



            // The total row is filled before it is added, so its figures cover only the data rows.
            // Its first cell is "_TOTAL".
            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                nuevaTotal[0] = "_TOTAL";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        // With "AVG", the total row holds the mean down each column, and cells set
                        // to 0 by the fill pass count. For example, cells 4, 0 and 8 give 4.
                        if (Operacion == "SUM")
                            DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));

                        if (Operacion == "AVG")
                            DatoCelda = dt.AsEnumerable().Average(o => o.Field<double>(Col));

                        // Col.ToString() returns the column name, so the figure lands in the same
                        // column it was computed from.
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            // The column is added after the total row, so the loop below also fills it for the
            // total row.
            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    double total;
                    // Index 0 is the row key and the last index is TOTAL itself, so only value
                    // columns are read.
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {

                        if (!(row.IsNull(c)))
                            row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);


                    }
                    total = Convert.ToDouble(row["TOTAL"]);
                    // Count - 2 is the number of value columns. With three value columns holding
                    // 2, 4 and 6, the running total of 12 is stored as 4.
                    if (Operacion == "AVG")
                        row["TOTAL"] = total / (dt.Columns.Count - 2);


                }
                // Only the name changes and the values stay. In this mode, callers find the
                // horizontal figures under "AVG".
                if (Operacion == "AVG")
                    dt.Columns["TOTAL"].ColumnName = "AVG";

                // AcceptChanges marks every row as Unchanged, so the returned table reports no
                // pending edits. This happens only when the horizontal column was built.
                dt.AcceptChanges();
            }


            // The row count printed here includes the total row when one was added.
            Console.WriteLine($"Lista: Construccion de Tabla dinamica de {lista.Count} registros en {timer.ElapsedMilliseconds:N0} milisegundos: {dt.Rows.Count} filas nuevas");

            return dt;

        }



        /// <summary>
        ///     Construye la tabla dinamica segun los tipos de la columna y de la fila;
        ///     el valor se convierte a double
        /// </summary>
        public static DataTable ConstruirTablaDinamica(this DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {
            // The source table is altered before dispatch. Each converted column is removed and a
            // copy is renamed to the original name, so it moves to the end of source.Columns and
            // stays there after the call. Exceptions, conversion failures included, are rethrown
            // unchanged by the catch below.
            try
            {
                Stopwatch timer = new Stopwatch();

                // TROW and TVAL are read again after their conversions. TCOL keeps the type read
                // here, and dispatch uses it.
                Type TCOL = source.Columns[Columna].DataType;
                Type TROW = source.Columns[Fila].DataType;
                Type TVAL = source.Columns[Valor].DataType;

                // Prints the value column's type on every call.
                Console.WriteLine(TVAL.ToString());
                // Int64 row keys are narrowed to Int32 so the int workers can read them with
                // Field<int>. Null keys stay DBNull, and a key outside the Int32 range throws
                // OverflowException, which reaches the caller.
                if (TROW == typeof(Int64))
                {
                    DataColumn dcmt = new DataColumn("tmp", typeof(System.Int32));
                    source.Columns.Add(dcmt);
                    foreach (DataRow row in source.Rows)
                    {
                        if (row.IsNull(Fila))
                        {
                            Console.WriteLine("Esta columna es nula");
                        }
                        else
                        {
                            row["tmp"] = Convert.ToInt32(row[Fila]);
                        }
                    }
                    // "tmp" must not already be a column of source, or Add throws
                    // DuplicateNameException. After the rename, the Int32 copy answers to the
                    // original name.
                    source.Columns.Remove(Fila);
                    source.Columns["tmp"].ColumnName = Fila;

                }
                //actualizamos el tipo
                TROW = source.Columns[Fila].DataType;

                if (TVAL != typeof(double))
                {
                    DataColumn dcmt = new DataColumn("tmp", typeof(System.Double));
                    source.Columns.Add(dcmt);
                    foreach (DataRow row in source.Rows)
                    {
                        // One console message is printed per null value, and the new cell is left
                        // DBNull.
                        if (row.IsNull(Valor))
                        {
                            Console.WriteLine("Esta columna es nula");
                        }
                        else
                        {
                            row["tmp"] = Convert.ToDouble(row[Valor]);
                        }
                    }
                    // This is the same remove-and-rename step as for the row key, so the value
                    // column also moves to the end of source.Columns.
                    source.Columns.Remove(Valor);
                    source.Columns["tmp"].ColumnName = Valor;

                }
                //actualizamos el tipo
                TVAL = source.Columns[Valor].DataType;

                // The prefijo given here is passed on, so every worker builds column names with it.
                if (TCOL == typeof(int))
                {
                    // Int column keys have workers only for string and int row keys. Any other row
                    // type falls through the later checks and ends with the empty table.
                    if (TROW == typeof(string))
                    {
                        return ConstruirTablaDinamicaIntString(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }
                    if (TROW == typeof(int))
                    {
                        return ConstruirTablaDinamicaIntInt(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }

                }

                // Int64 column keys are narrowed to Int32 the same way as row keys. Null keys are
                // left DBNull, and the workers then read them with Field<int>, which throws on
                // DBNull.
                if (TCOL == typeof(Int64))
                {
                    DataColumn dcmt = new DataColumn("tmp", typeof(System.Int32));
                    source.Columns.Add(dcmt);
                    foreach (DataRow row in source.Rows)
                    {
                        if (row.IsNull(Columna))
                        {
                            Console.WriteLine("Esta columna es nula");
                        }
                        else
                        {
                            row["tmp"] = Convert.ToInt32(row[Columna]);
                        }
                    }
                    // After the rename, TCOL still says Int64, but dispatch for this case happens
                    // inside this block.
                    source.Columns.Remove(Columna);
                    source.Columns["tmp"].ColumnName = Columna;

                    if (TROW == typeof(string))
                    {
                        return ConstruirTablaDinamicaIntString(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }
                    if (TROW == typeof(int))
                    {
                        return ConstruirTablaDinamicaIntInt(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }
                    if (TROW == typeof(Int64))
                    {

                        // This conversion has no null check. A DBNull row key throws here, and the
                        // error reaches the caller.
                        DataColumn dcmt2 = new DataColumn("tmp2", typeof(System.Int32));
                        source.Columns.Add(dcmt2);
                        foreach (DataRow row in source.Rows)
                        {
                            row["tmp2"] = Convert.ToInt32(row[Fila]);
                        }
                        source.Columns.Remove(Fila);
                        source.Columns["tmp2"].ColumnName = Fila;
                        return ConstruirTablaDinamicaIntInt(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }


                }


                // String column keys go straight to the string-key workers without conversion.
                if (TCOL == typeof(String))
                {
                    if (TROW == typeof(string))
                    {
                        return ConstruirTablaDinamicaStringString(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }
                    if (TROW == typeof(int))
                    {
                        return ConstruirTablaDinamicaStringInt(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }

                }
                // DateTime column keys give one column per calendar date. A row-key type other
                // than string or int falls through to the empty table.
                if (TCOL == typeof(DateTime))
                {
                    if (TROW == typeof(string))
                    {
                        return ConstruirTablaDinamicaDateString(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }
                    if (TROW == typeof(int))
                    {
                        return ConstruirTablaDinamicaDateInt(source, Columna, Fila, Valor, conTotalColumna, conTotalFila, prefijo);
                    }
                }
                // Reached for any unsupported type pair. The result has no columns and no rows,
                // even though source may already have been converted above.
                return new DataTable();

            }
            catch (Exception)
            {
                throw;

            }
        }

        /// <summary>
        ///     int e int
        /// </summary>
        public static DataTable ConstruirTablaDinamicaIntInt(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {
            Stopwatch timer = new Stopwatch();

            // Pairs int column keys with int row keys. Both key columns need non-null ints,
            // because Field<int> throws on DBNull. The value column must be typed double, because
            // Field<double?> throws InvalidCastException on other types. The distinct lists are
            // lazy queries and run again each time they are enumerated.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<int>(Columna)).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<int>(Fila)).Distinct();
            double DatoCelda = 0;
            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            // The key column is typed int, so row keys stay numbers and sort numerically.
            dcmt.DataType = typeof(int);
            dt.Columns.Add(dcmt);


            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            // Each cell gets its own scan of the whole source, so work grows with row keys times
            // column keys times source rows. Sum over no matches gives 0, so no cell is left null
            // and no fill pass is needed.
            foreach (var Mes in ListFila.OrderBy(o => o))
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                // Walking the unsorted key list is harmless because each figure is written by
                // column name.
                foreach (var Col in ListColumna)
                {
                    // Rows with a null value are skipped before matching on both keys.
                    DatoCelda = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<int>(Columna) == Col && o.Field<int>(Fila) == Mes)
                        .Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
             
                dt.Rows.Add(nueva);
            }


            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                // The int key column converts "99999" to the number 99999, which marks the total
                // row. A data row with that key looks the same.
                nuevaTotal[0] = "99999";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        // Only data rows are summed, because the total row is added after this
                        // loop.
                        DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    // No null check is needed, because every value cell was set above. The range
                    // skips index 0 and TOTAL.
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {


                        row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        ///     int y string
        /// </summary>
        public static DataTable ConstruirTablaDinamicaIntString(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {
            Stopwatch timer = new Stopwatch();
            // Pairs int column keys with string row keys. A null row key forms its own row,
            // because Field<string> returns null for DBNull and the filter below treats null as
            // equal to null.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<int>(Columna)).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<string>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            // String row keys sort with the default comparer, which is culture-sensitive.
            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                // One filtered pass per row key feeds a GroupBy, so only column keys present in
                // that row get a figure, unlike the cell-by-cell scan of the int-int worker.
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<string>(Fila) == Mes);

                // The group key builds the same name as the column loop above, prefijo plus the
                // key text, so each figure finds its column.
                foreach (var Col in FiltradaMes.GroupBy(o => o.Field<int>(Columna)))
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }


            // Cells with no figure become 0, because the total row below reads them with
            // Field<double>, which throws on DBNull.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    if (row.IsNull(column.ColumnName))
                    {
                        try
                        {
                            row[column.ColumnName] = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }



            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                // "_TOTAL" goes into the string key column. This row is added last, so it stays at
                // the bottom.
                nuevaTotal[0] = "_TOTAL";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    // The IsNull check leaves out any cell the fill pass could not set to 0.
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        if (!(row.IsNull(c)))
                            row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);

                    }
                }
            }

            return dt;



        }

        /// <summary>
        ///     String y string 
        /// </summary>
        public static DataTable ConstruirTablaDinamicaStringString(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {

            Stopwatch timer = new Stopwatch();
            // Same flow as the int-string worker, with string column keys. Each column key must be
            // non-null, because ToString is called on it to build the column name.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<string>(Columna)).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<string>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            // Column keys are sorted with the culture-sensitive string comparer, so column order
            // follows text order in the current culture.
            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<string>(Fila) == Mes);

                // Group keys are strings, and adding the same prefix as the column loop makes each
                // group name match an existing column.
                foreach (var Col in FiltradaMes.GroupBy(o => o.Field<string>(Columna)))
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }


            // Absent pairs become 0 here so the Field<double> reads in the total row do not meet
            // DBNull.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    if (row.IsNull(column.ColumnName))
                    {
                        try
                        {
                            row[column.ColumnName] = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }



            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                // The total row follows the sorted data rows. Its sums come from dt itself, after
                // every cell holds a number.
                nuevaTotal[0] = "_TOTAL";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        if (!(row.IsNull(c)))
                            row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);


                    }
                }
            }

            return dt;


        }

        /// <summary>
        /// contruye tabla dinamica para datetime y string
        /// </summary>
        public static DataTable ConstruirTablaDinamicaDateString(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {

            Stopwatch timer = new Stopwatch();
            // Column keys are cut to their Date part, so all times on one calendar day share a
            // column. Field<DateTime> throws on a DBNull column key.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<DateTime>(Columna).Date).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<string>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            // Columns are ordered by date value, so their order is chronological rather than the
            // order of their name text.
            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                // The name is day, month and two-digit year joined by literal underscores.
                dc.ColumnName = prefijo + Col.Date.ToString("dd_MM_yy");
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<string>(Fila) == Mes);

                // Grouping by the same formatted text used for the column names lets each group
                // find its column. This worker has no fill pass, so columns absent from a row stay
                // DBNull.
                foreach (var Col in FiltradaMes.GroupBy(o =>o.Field<DateTime>(Columna).Date.ToString("dd_MM_yy")) )
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }



            // Totals are computed from source per date. Summing dt, as the other workers do, would
            // read the DBNull cells left in place. Each total covers every source row on that date
            // that has a value.
            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                nuevaTotal[0] = "_TOTAL";
                // Walking the unsorted lazy key list runs its Distinct again. The order does not
                // matter because figures are written by column name.
                foreach (DateTime Col in ListColumna)
                {
                    var F = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<DateTime>(Columna).Date.ToString("dd_MM_yy") == Col.Date.ToString("dd_MM_yy"));

                    DatoCelda = F.Sum(p => p.Field<double>(Valor));
                    // The column name is rebuilt with the same prefix and format as the column
                    // loop, so it matches an existing column.
                    nuevaTotal[prefijo+ Col.Date.ToString("dd_MM_yy")] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }

                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    // Null cells are reported on the console and left out of the row sum, so a
                    // row's TOTAL covers only dates where it had values.
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        if (row.IsNull(c))
                        {
                            Console.WriteLine($"Este no se puede calcular");
                        }
                        else
                        {
                            row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);
                        }
                    }
                }
            }

            return dt;



        }

        /// <summary>
        /// contruye tabla dinamica para datetime e int
        /// </summary>
        public static DataTable ConstruirTablaDinamicaDateInt(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {

            Stopwatch timer = new Stopwatch();
            // Same as the date-string worker, with int row keys kept in an int key column, so rows
            // sort numerically.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<DateTime>(Columna).Date).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<int>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            // Because this column is typed int, the total-row marker below must be a number rather
            // than text.
            dcmt.DataType = typeof(int);
            dt.Columns.Add(dcmt);


            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.Date.ToString("dd_MM_yy");
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<int>(Fila) == Mes);

                // The date grouping and column naming match the date-string worker, and absent
                // dates again stay DBNull.
                foreach (var Col in FiltradaMes.GroupBy(o => o.Field<DateTime>(Columna).Date.ToString("dd_MM_yy")))
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }



            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                // 999999 marks the total row in the int key column.
                nuevaTotal[0] = 999999;
                foreach (DateTime Col in ListColumna)
                {
                    // As in the date-string worker, totals come from source because dt still has
                    // DBNull cells.
                    var F = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<DateTime>(Columna).Date.ToString("dd_MM_yy") == Col.Date.ToString("dd_MM_yy"));

                    DatoCelda = F.Sum(p => p.Field<double>(Valor));
                    nuevaTotal[prefijo + Col.Date.ToString("dd_MM_yy")] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }

                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        // Null cells are skipped with a console message, so the row sum covers
                        // only filled dates.
                        if (row.IsNull(c))
                        {
                            Console.WriteLine($"Este no se puede calcular");
                        }
                        else
                        {
                            row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);
                        }
                    }
                }
            }

            return dt;



        }

        /// <summary>
        ///    String e int
        /// </summary>
        public static DataTable ConstruirTablaDinamicaStringInt(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {
            Stopwatch timer = new Stopwatch();
            // Pairs string column keys with int row keys. Rows are sorted as numbers before being
            // added, even though the output key column stores them as text.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<string>(Columna)).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<int>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            // The key column is typed string, so each int row key is stored as its text.
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<int>(Fila) == Mes);

                // Column keys must be non-null, because each group key's ToString builds the
                // column name.
                foreach (var Col in FiltradaMes.GroupBy(o => o.Field<string>(Columna)))
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }


            // Absent pairs become 0 so the Field<double> sums in the total row can read every
            // cell.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    if (row.IsNull(column.ColumnName))
                    {
                        try
                        {
                            row[column.ColumnName] = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }



            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                nuevaTotal[0] = "_TOTAL";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("[_TOTAL]", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    // The column is added after the total row, so the loop also fills it for that
                    // row. Indexes skip the key column and this column itself.
                    row["[_TOTAL]"] = 0;
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        if (!(row.IsNull(c)))
                            row["[_TOTAL]"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["[_TOTAL]"]);


                    }
                }
            }

            return dt;



        }

        /// <summary>
        ///  string e int64
        /// </summary>
        public static DataTable ConstruirTablaDinamicaStringInt64(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {
            Stopwatch timer = new Stopwatch();
            // Same as the string-int worker, but it reads row keys with Field<Int64>. That call
            // casts without converting, so the row-key column must hold Int64 values.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<string>(Columna)).Distinct();
            // Int64 keys are kept at full width here, so values outside the Int32 range are
            // allowed.
            var ListFila = source.AsEnumerable().Select(o => o.Field<Int64>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                // Each row key is compared as Int64 against every source row that has a value.
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<Int64>(Fila) == Mes);

                foreach (var Col in FiltradaMes.GroupBy(o => o.Field<string>(Columna)))
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }


            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    // Absent pairs are zeroed so the totals can read every cell as double.
                    if (row.IsNull(column.ColumnName))
                    {
                        try
                        {
                            row[column.ColumnName] = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }



            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                // "_TOTAL" fits the string key column, and this row is added after all the data
                // rows.
                nuevaTotal[0] = "_TOTAL";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("[_TOTAL]", typeof(double));
                // This horizontal total is also named "[_TOTAL]", brackets included.
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["[_TOTAL]"] = 0;
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        if (!(row.IsNull(c)))
                            row["[_TOTAL]"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["[_TOTAL]"]);


                    }
                }
            }

            return dt;



        }

        /// <summary>
        ///  Int64 string
        /// </summary>
        public static DataTable ConstruirTablaDinamicaInt64String(DataTable source, string Columna, string Fila, string Valor, bool conTotalColumna = true, bool conTotalFila = true, string prefijo = "C_")
        {
            Stopwatch timer = new Stopwatch();
            // Same as the int-string worker, but it reads column keys as Int64 without narrowing
            // them, so keys outside the Int32 range keep their own columns. Field<Int64> casts
            // without converting, so the column must hold Int64 values.
            var ListColumna = source.AsEnumerable().Select(o => o.Field<Int64>(Columna)).Distinct();
            var ListFila = source.AsEnumerable().Select(o => o.Field<string>(Fila)).Distinct();
            double DatoCelda = 0;

            timer.Start();

            //construimos la tabla dinamica con los conceptos nuevos 
            DataTable dt = new DataTable();
            DataColumn dcmt = new DataColumn();
            dcmt.ColumnName = Fila;
            dcmt.DataType = typeof(string);
            dt.Columns.Add(dcmt);


            foreach (var Col in ListColumna.OrderBy(o => o))
            {
                DataColumn dc = new DataColumn();
                dc.ColumnName = prefijo + Col.ToString();
                dc.DataType = typeof(double);
                dt.Columns.Add(dc);
            }

            var Meses = ListFila.OrderBy(o => o);

            foreach (var Mes in Meses)
            {
                DataRow nueva = dt.NewRow();
                nueva[Fila] = Mes;
                var FiltradaMes = source.AsEnumerable()
                        .Where(o => o.Field<double?>(Valor).HasValue)
                        .Where(o => o.Field<string>(Fila) == Mes);

                // Group keys are Int64 values, and their text after the prefix matches the column
                // names built above.
                foreach (var Col in FiltradaMes.GroupBy(o => o.Field<Int64>(Columna)))
                {
                    DatoCelda = Col.Sum(p => p.Field<double>(Valor));
                    nueva[prefijo + Col.Key.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                }
                dt.Rows.Add(nueva);
            }


            // Absent pairs are zeroed so the total row's Field<double> reads do not meet DBNull.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    if (row.IsNull(column.ColumnName))
                    {
                        try
                        {
                            row[column.ColumnName] = 0;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }



            if (conTotalColumna)
            {
                DataRow nuevaTotal = dt.NewRow();
                // The total row gets "_TOTAL" in the string key column and is added after the data
                // rows.
                nuevaTotal[0] = "_TOTAL";
                foreach (DataColumn Col in dt.Columns)
                {
                    if (Col.DataType == typeof(double))
                    {
                        DatoCelda = dt.AsEnumerable().Sum(o => o.Field<double>(Col));
                        nuevaTotal[Col.ToString()] = Convert.ToDouble(DatoCelda.ToString("N2"));
                    }

                }
                dt.Rows.Add(nuevaTotal);
            }

            if (conTotalFila)
            {
                //Columna de total horizontal
                DataColumn dcmtotalH = new DataColumn("TOTAL", typeof(double));
                dt.Columns.Add(dcmtotalH);
                foreach (DataRow row in dt.Rows)
                {
                    row["TOTAL"] = 0;
                    // The range skips the key column and TOTAL itself. Unlike the string-int and
                    // string-Int64 workers, this horizontal total is named "TOTAL".
                    for (int c = 1; c < dt.Columns.Count - 1; c++)
                    {
                        if (!(row.IsNull(c)))
                            row["TOTAL"] = Convert.ToDouble(row[c]) + Convert.ToDouble(row["TOTAL"]);


                    }
                }
            }

            return dt;



        }




    }
}
