using System.Collections.Generic;

namespace Plugin.Extension
{
    public static class Consts
    {
        /// <summary>
        /// Наименования преференций ObneDex в iikoOffice: 1 - скидка, 2 - подарок (тип скидки и категория блюд), 3 - позиционная скидка
        /// </summary>
        public static readonly Dictionary<int, string> NameDiscounts = new Dictionary<int, string>
        {
            { 1, "ObneDex скидка" },
            { 2, "ObneDex подарок" },
            { 3, "ObneDex позиционная скидка" }
        };
    }
}
