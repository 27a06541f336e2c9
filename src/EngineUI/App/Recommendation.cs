/*
 * Holds a metric category paired with a suggestion text, both assigned by the constructor.
 */
namespace Obrotro.EngineUI.App
{
    internal class Recommendation
    {
        public string MetricCategory;
        public string Suggestion;

        public Recommendation(string category, string suggestion)
        {
            MetricCategory = category;
            Suggestion = suggestion;
        }
    }
}
