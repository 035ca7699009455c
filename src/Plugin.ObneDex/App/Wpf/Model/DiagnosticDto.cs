/*
 * One diagnostic check row shown in DiagnosticView: an id, a name, whether it failed, and a
 * description.
 */
namespace Plugin.ObneDex.App.Wpf.Model
{
    /// <summary>
    /// Результат проверки диагностики
    /// </summary>
    public class DiagnosticDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsError { get; set; }

        public string Description { get; set; }
    }
}
