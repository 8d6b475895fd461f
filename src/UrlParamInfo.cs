using System;
using System.Collections.Generic;
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    /// <summary>
    /// One field of a URL step. Valeur is what the user entered; Valeur2 the value resolved for
    /// the current request. Data holds the symbol filters, the date settings or the custom list.
    /// </summary>
    [Serializable]
    public class UrlParamInfo
    {
        public UrlParamInfo(string field, string valeur, UrlParamInfoType type)
        {
            Field = field;
            Valeur = valeur;
            Valeur2 = valeur;
            Type = type;
        }

        public string Field { get; set; }
        public string Valeur { get; set; }
        public string Valeur2 { get; set; }
        public UrlParamInfoType Type { get; set; }
        public object Data { get; set; }

        /// <summary>
        /// The values this field takes in a run; empty when the field keeps its Valeur.
        /// </summary>
        public List<string> GetElements(UrlStep urlStep)
        {
            List<string> elements = new List<string>();
            if (Type == UrlParamInfoType.Symbol && Data is List<FilterItem>)
            {
                foreach (FilterItem filter in (List<FilterItem>)Data)
                {
                    foreach (string symbol in filter.GetSymbols())
                    {
                        if (!elements.Contains(symbol))
                            elements.Add(symbol);
                    }
                }
            }
            else if (Type == UrlParamInfoType.Date && Data is CreateDatesSettings)
                elements.AddRange(((CreateDatesSettings)Data).CalculateDates());
            else if (Type == UrlParamInfoType.Custom && Data is List<string>)
                elements.AddRange((List<string>)Data);
            return elements;
        }
    }
}
