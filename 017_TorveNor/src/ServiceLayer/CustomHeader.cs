/*
 * Serializable name and value pair with no behaviour of its own.
 */
using System;

namespace TorveNor.ServiceLayer
{
    [Serializable]
    public class CustomHeader
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
