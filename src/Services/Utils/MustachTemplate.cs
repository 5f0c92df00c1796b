using Stubble.Core.Builders;

namespace Com.Brimedor.Services.Utils
{
    /// <summary>
    /// A mustache template file (folder and file name under the program's folder, else under the
    /// current directory) rendered with the model; the text is in <see cref="Result"/>.
    /// </summary>
    public class MustachTemplate<T>
    {
        public string Result { get; }

        public MustachTemplate(string folder, string file, T model)
        {
            var path = Path.Combine(AppContext.BaseDirectory, folder, file);
            if (!File.Exists(path))
                path = Path.Combine(Directory.GetCurrentDirectory(), folder, file);

            var template = File.ReadAllText(path);
            Result = new StubbleBuilder().Build().Render(template, model);
        }
    }
}
