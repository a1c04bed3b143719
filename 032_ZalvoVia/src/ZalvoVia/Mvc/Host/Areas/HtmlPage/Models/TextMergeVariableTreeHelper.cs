using TorveNor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Trying to pack category-specific logic into one class
    /// </summary>
    public static class TextMergeVariableTreeHelper
    {
        /// <summary>
        /// if path points to one of the categories, return the category in rootCategory
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rootCategory"></param>
        /// <param name="categories"></param>
        /// <returns></returns>
        public static bool TryToGetRootCategory(string path, out string rootCategory, params string[] categories)
        {
            rootCategory = null;

            if (string.IsNullOrEmpty(path) || categories == null || categories.Length == 0)
                return false;

            // The category must be followed by a dot, so "Form.X" matches "Form" but "FormX" and
            // "Form" alone do not. Order matters: the first listed category that matches wins.
            rootCategory = categories.FirstOrDefault(r => path.StartsWith(r + "."));

            return rootCategory != null;
        }

        /// <summary>
        /// Will set the subPath out parameter and return true if it finds one of the categories at the beginning of "path" and there are more characters after.
        /// 
        /// Will return string.Empty as subPath if a category exists in the path exactly, but no path follows.
        /// 
        /// Returns false if the path does not start with the provided category or categories.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="subPath"></param>
        /// <param name="categories"></param>
        /// <returns></returns>
        public static bool TryToRemoveRootCategory(string path, out string subPath, params string[] categories)
        {
            subPath = null;

            if (string.IsNullOrEmpty(path) || categories == null || categories.Length == 0)
                return false;

            string rootString = null;

            if (TryToGetRootCategory(path, out rootString, categories))
            {
                // Removes the category plus its dot, so "Form.A.B" with category "Form" gives
                // "A.B". "Form." gives an empty subPath.
                subPath = path.Remove(0, rootString.Length + 1); //cut off the trailing beginning of the string and the dot
                return true;
            }
            return false;
        }

        /// <summary>
        /// Concats categories together, trimming off any empty categories
        /// </summary>
        /// <param name="categories"></param>
        /// <returns></returns>
        public static string ConcatCategories(params string[] categories)
        {
            // Stays null when every category is null or empty, so callers get null rather than an
            // empty string.
            string newCategory = null;

            // Throws if categories itself is null. ("A", "", "B") gives "A.B".
            foreach (string category in categories)
            {
                if (string.IsNullOrEmpty(category))
                    continue;

                if (newCategory == null)
                    newCategory = category;
                else
                {
                    newCategory += "." + category;
                }
            }
            return newCategory;
        }


        /// <summary>
        /// Returns true if the field could be separated into a category and a dataField
        /// </summary>
        /// <param name="mergeFieldPath"></param>
        /// <param name="category"></param>
        /// <param name="dataField"></param>
        /// <returns></returns>
        public static bool TryToGetCategoryAndField(string mergeFieldPath, out string category, out string dataField)
        {
            category = null;
            dataField = null;

            if (String.IsNullOrEmpty(mergeFieldPath))
                return false;

            // Splits at the last dot, so nested paths keep every prefix in the category.
            int lastPeriodIndex = mergeFieldPath.LastIndexOf('.');

            if (lastPeriodIndex == -1)
                return false;

            category = mergeFieldPath.Substring(0, lastPeriodIndex);
            int lastCharIndex = lastPeriodIndex + 1;
            // A trailing dot, as in "A.", still returns true, with category "A" and an empty
            // field. A leading dot, as in ".A", gives an empty category.
            dataField = mergeFieldPath.Substring(lastCharIndex, mergeFieldPath.Length - lastCharIndex);

            return true;
        }
    }
}
