namespace Plugin.ObneDex.App.Helpers
{
    /// <summary>
    /// Тип преференции
    /// </summary>
    public enum PerfomanceType
    {
        /// <summary>
        /// Underlying values are 0, 1 and 2 in this order. Reordering changes stored values.
        /// </summary>
        Discount,
        Gift,
        DiscountPosition
    }
}
