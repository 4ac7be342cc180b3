/*
 * A plain holder for ten string slots, CustomFieldMap1 through CustomFieldMap10, exposed through
 * ICustomFieldMapper. The slots are independent, have no validation and stay null until they are
 * assigned.
 */
using ZalreLia.Abstractions.Interfaces;

namespace ZalreLia.Helpers
{
    public class CustomFieldMapper : ICustomFieldMapper
    {
        public string CustomFieldMap1 { get; set; }
        public string CustomFieldMap2 { get; set; }
        public string CustomFieldMap3 { get; set; }
        public string CustomFieldMap4 { get; set; }
        public string CustomFieldMap5 { get; set; }
        public string CustomFieldMap6 { get; set; }
        public string CustomFieldMap7 { get; set; }
        public string CustomFieldMap8 { get; set; }
        public string CustomFieldMap9 { get; set; }
        public string CustomFieldMap10 { get; set; }

        
    }
}
