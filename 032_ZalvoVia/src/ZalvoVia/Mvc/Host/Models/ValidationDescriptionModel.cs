/*
 * Expected column count for a CSV input, with one validator per checked column.
 */
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ValidationDescriptionModel
    {
        public int ColumnsExpected { get; set; }
        public List<ColumnValidatorModel> Validators { get; set; }
    }
}
