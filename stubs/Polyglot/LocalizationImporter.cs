// Stand-in for Polyglot's LocalizationImporter (the plug-in is not on this machine): parses the localisation tables (TSV or CSV) into key → text per language.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Polyglot
{
    public static class LocalizationImporter
    {
        static readonly int LanguageCount = Enum.GetValues(typeof(Language)).Length;
        static Dictionary<string, string[]> table;
        static readonly Dictionary<string, (string text, LocalizationAssetFormat format)> runtimeFiles = new Dictionary<string, (string, LocalizationAssetFormat)>();

        // Forgets the parsed table (read again on next use); on an engine reset also the tables added at run time.
        internal static void Clear(bool runtimeToo = false)
        {
            table = null;
            if (runtimeToo) runtimeFiles.Clear();
        }

        // Re-reads every input file of Localization.Instance (later files win on a repeated key), then re-localises the listeners.
        public static void Refresh()
        {
            Import();
            Localization.Instance.InvokeOnLocalize();
        }

        // Adds (or replaces) the keys of a table given as text, kept under its id so a later Refresh keeps them.
        public static void ImportTextFileAtRuntime(string id, string text, LocalizationAssetFormat format)
        {
            if (table == null) Import();
            runtimeFiles[id ?? ""] = (text, format);
            ImportText(text, format);
        }

        internal static string[] Find(string key)
        {
            if (table == null) Import();
            return key != null && table.TryGetValue(key, out string[] texts) ? texts : null;
        }

        static void Import()
        {
            List<LocalizationAsset> files = Localization.Instance.InputFiles;
            table = new Dictionary<string, string[]>();
            for (int i = 0; i < files.Count; i++)
            {
                if (files[i] == null || files[i].TextAsset == null) { Debug.LogError("Input File at index [" + i + "] is null"); continue; }
                ImportText(files[i].TextAsset.text, files[i].Format);
            }
            foreach (var file in runtimeFiles.Values) ImportText(file.text, file.format);
        }

        // The first row names the columns: "Key", then language names (English, French, ...) in any order, other columns ignored.
        // A Polyglot master sheet (a "Polyglot"/"PolyMaster"/"BEGIN" row, or a header naming no language) has key, description,
        // then the languages in the order of the Language enum, up to an "END" row.
        static void ImportText(string text, LocalizationAssetFormat format)
        {
            if (string.IsNullOrEmpty(text)) return;
            text = text.Replace("\r\n", "\n");
            char separator = format == LocalizationAssetFormat.CSV || (format != LocalizationAssetFormat.TSV && !text.Split('\n')[0].Contains('\t')) ? ',' : '\t';
            List<List<string>> rows = separator == '\t' ? text.Split('\n').Select(l => l.Split('\t').ToList()).ToList() : ParseCsv(text);
            rows.RemoveAll(r => r.Count == 0 || string.IsNullOrEmpty(r[0].Trim()));
            if (rows.Count == 0) return;

            var columns = new Dictionary<int, Language>();
            string head = rows[0][0].Trim();
            if (head == "Polyglot" || head == "PolyMaster" || head == "BEGIN") { }
            else
                for (int c = 1; c < rows[0].Count; c++)
                    if (LanguageNamed(rows[0][c]) is Language l && !columns.ContainsValue(l)) columns[c] = l;
            if (columns.Count == 0)
                for (int l = 0; l < LanguageCount; l++) columns[l + 2] = (Language)l;

            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                string key = row[0].Trim();
                if (key == "END") break;
                var texts = new string[LanguageCount];
                foreach (var column in columns)
                    if (column.Key < row.Count) texts[(int)column.Value] = row[column.Key];
                table[key] = texts;
            }
        }

        static Language? LanguageNamed(string header)
        {
            string wanted = Normalise(header);
            foreach (Language l in Enum.GetValues(typeof(Language)))
                if (Normalise(l.ToString()) == wanted) return l;
            return null;
        }

        static string Normalise(string s) => new string(s.Where(char.IsLetter).Select(char.ToLowerInvariant).ToArray());

        // Comma separated rows; a field in double quotes may hold commas, line breaks and doubled quotes.
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else if (ch == '"') quoted = false;
                    else field.Append(ch);
                }
                else if (ch == '"' && field.Length == 0) quoted = true;
                else if (ch == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (ch == '\n') { row.Add(field.ToString()); field.Clear(); rows.Add(row); row = new List<string>(); }
                else field.Append(ch);
            }
            row.Add(field.ToString());
            rows.Add(row);
            return rows;
        }
    }
}
