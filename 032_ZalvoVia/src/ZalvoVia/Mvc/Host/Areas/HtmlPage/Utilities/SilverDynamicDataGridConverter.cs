/*
 * Rebuilds a grid's value from a comma-separated string whose leading parts are keys of registered
 * objects. With three parts, the first two keys resolve to the item array and a row number, and
 * the third part picks the mode. InlineEdit returns all items as a typed array, PropertyGridEdit
 * wraps one row in a one-element array, and any other mode returns that row itself. With four
 * parts, the second key must resolve to some object, and the fourth part lists the rows to copy
 * into a new array. Empty input or an unregistered key gives null.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public sealed class SilverDynamicDataGridConverter : AbstractDefaultFormValueConverter
    {
        /* The format of the value string is: "IdOfItemsSource,IdOfCollectionRows,TypeOfGridParameters" */
        public override object Convert(string value, DecisionsType targetType)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            // Spaces are stripped before splitting, so "a, b, InlineEdit" parses the same as
            // "a,b,InlineEdit".
            string[] inputValuesArr = value.Replace(" ", "").Split(',');

            // If then it is an answer data editor grid
            if (inputValuesArr.Length == 3)
            {
                object itemsSource = DynamicObjectContextProvider.GetRegisteredObject(inputValuesArr[0]);
                object rowsNumber = DynamicObjectContextProvider.GetRegisteredObject(inputValuesArr[1]);

                if (itemsSource != null && rowsNumber != null)
                {
                    object[] itemsSourceArray = (object[])itemsSource;
                    // Inline edit grid returns all of its items
                    if (inputValuesArr[2].Equals("InlineEdit") && !(inputValuesArr[2].Equals("MultipleSelect")))
                    {
                        // The result array's element type is the target's native type, and items
                        // are copied in their original order, so three source items give a
                        // three-element typed array.
                        Type objectType = ((QuameVex)targetType).ToNativeType();
                        Array resultItemsSourceArray = Array.CreateInstance(objectType, itemsSourceArray.Length);

                        for (int i = 0; i < itemsSourceArray.Length; i++)
                        {
                            resultItemsSourceArray.SetValue(itemsSourceArray[i], i);
                        }

                        return resultItemsSourceArray;
                    }
                    // The row number is 1-based, and 0 is treated as row 1. A row number above the
                    // item count falls through to the null return.
                    int actualRowNumber = System.Convert.ToInt32(rowsNumber);
                    actualRowNumber = actualRowNumber == 0 ? 1 : actualRowNumber;
                    if (itemsSourceArray.Length >= actualRowNumber)
                    {
                        // Property grid control or not
                        if (inputValuesArr[2].Equals("PropertyGridEdit"))
                        {
                            // The element type is taken from the first item. The chosen row goes
                            // into slot 0, so row 2 puts itemsSourceArray[1] into a one-element
                            // array.
                            Type objectType = itemsSourceArray[0].GetType();
                            Array resultItemsSourceArray = Array.CreateInstance(objectType, 1);
                            resultItemsSourceArray.SetValue(itemsSourceArray[actualRowNumber - 1], 0);
                            return resultItemsSourceArray;
                        }
                        // Other modes return the selected row itself, so row 3 returns
                        // itemsSourceArray[2].
                        if (actualRowNumber > 0)
                            return itemsSourceArray[actualRowNumber - 1];
                        return itemsSourceArray[actualRowNumber];
                    }
                }
                return null;
            }
            // If then it is a question data editor grid with a given set of rows
            else if (inputValuesArr.Length == 4)
            {
                object itemsSource = DynamicObjectContextProvider.GetRegisteredObject(inputValuesArr[0]);
                object selectedSetIndex = DynamicObjectContextProvider.GetRegisteredObject(inputValuesArr[1]);

                if (itemsSource != null && selectedSetIndex != null)
                {
                    object[] itemsSourceArray = (object[])itemsSource;
                    int lenghtOfSource = itemsSourceArray.Length;
                    // An empty source array skips this block and returns null.
                    if (lenghtOfSource >= 1)
                    {
                        Type arrType = itemsSourceArray[0].GetType();
                        // The fourth part holds 1-based row numbers separated by '$'. Each is
                        // shifted to 0-based, and any that fall outside the array are dropped, so
                        // "2$9$0" on five items keeps only index 1.
                        string[] consideredRowIDs = inputValuesArr[3].Split('$');
                        List<int> filteringNumbers = consideredRowIDs.Select(s => System.Convert.ToInt32(s) - 1).ToList();  // Internal id list
                        List<int> finalListOfIDs = filteringNumbers.Where(id => id >= 0 && id < lenghtOfSource).ToList();
                        Array actualItemsSourceArray = null;
                        if (finalListOfIDs.Any())
                        {
                            actualItemsSourceArray = Array.CreateInstance(arrType, finalListOfIDs.Count());
                            int count = 0;
                            foreach (int i in finalListOfIDs)
                            {
                                actualItemsSourceArray.SetValue(itemsSourceArray[i], count);
                                ++count;
                            }
                        }
                        // This is null when no listed row falls inside the array. Otherwise the
                        // items keep the listed order, and a repeated id, as in "2$2", copies the
                        // same item twice.
                        return actualItemsSourceArray;
                    }
                }

                return null;
            }
            else
            {
                // Any part count other than three or four yields null.
                return null;
            }
        }
    }
}
