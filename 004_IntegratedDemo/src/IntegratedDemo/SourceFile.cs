/*
 * A plain holder pairing a file path with its source text.
 */
namespace IntegratedDemo
{
    public class SourceFile
    {
        public string Path { get; set; }

        public string Source { get; set; }
    }

}
