/*
 * Loads every row of an Excel file into a list of T through MiniExcel. The file name is resolved
 * against the application's base directory.
 */
using MiniExcelLibs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALTETEC.MoneyTracker.Helpers
{
    public static class DALHelper
    {
        public static List<T> ReadExcel_Entity<T>(string inFileName) where T : class, new()
        {
            string path = Path.Combine(AppContext.BaseDirectory, inFileName);
            return MiniExcel.Query<T>(path).ToList();
        }
    }
}
