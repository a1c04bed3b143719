/*
 * Describes list box state with (text, value) tuples; the three list fields start empty, and
 * nothing here keeps the items, selected item and indexes consistent with each other.
 */
using System;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class ListBoxControl
    {
        public String DisplayMemberPath { get; set; }
        public List<Tuple<String,Object>> ItemsSource = new List<Tuple<string, object>>();
        public SelectionMode SelectionMode { get; set; }
        public Tuple<String,Object> SelectedItem { get; set; }
        public List<Tuple<String,Object>> SelectedItems = new List<Tuple<string, object>>();
        public List<int> SelectedItemIndexes = new List<int>();
    }
}
