using System;

namespace QualaTra.ValmeDex
{
    /// <summary>Base of the RSS nodes and items the RSS settings map to database fields.</summary>
    [Serializable]
    public abstract class AbRssItem
    {
        protected AbRssItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
