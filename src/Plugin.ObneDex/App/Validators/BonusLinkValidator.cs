using Clients.ObneDex.Helpers;
using FluentValidation;
using FluentValidation.Results;
using System;
using System.Text.RegularExpressions;

namespace Plugin.ObneDex.App.Validators
{
    /// <summary>
    /// Бонусная ссылка
    /// </summary>
    public class BonusLinkValidator : AbstractValidator<string>
    {
        /// <summary>
        /// The input must be non-empty, contain BonusLinkHelper.HostPremium and match
        /// BonusLinkHelper.GuidPattern.
        /// </summary>
        public BonusLinkValidator()
        {
            RuleFor(item => item).NotEmpty().NotNull()
                .Must(BeAValidHost).Must(BeAValidGuid);
        }

        /// <summary>
        /// Validates the specified instance
        /// </summary>
        /// <param name="context">The object to validate</param>
        /// <returns>A ValidationResult object containing any validation failures.</returns>
        public new ValidationResult Validate(string context)
        {
            // This hides the base Validate, so it runs only through a BonusLinkValidator-typed
            // reference. Null becomes empty so that NotEmpty reports it instead of throwing.
            // Newlines are then removed.
            context = context ?? string.Empty;

            context = context.Replace("\n", "");

            return base.Validate(context);
        }

        /// <summary>
        /// Внутренний метод валидации хоста бонусной ссылки
        /// </summary>
        /// <param name="link">Сгенерированная ссылка</param>
        /// <returns>Результат</returns>
        private bool BeAValidHost(string link)
        {
            // The link is lowercased, so HostPremium must be lowercase to ever match.
            return link.ToLower().Contains(BonusLinkHelper.HostPremium);
        }

        /// <summary>
        /// Внутренний валидатор GUID
        /// </summary>
        /// <param name="link">Сгенерированная ссылка</param>
        /// <returns>Результат</returns>
        private bool BeAValidGuid(string link)
        {
            return Regex.IsMatch(link.ToLower(), BonusLinkHelper.GuidPattern);
        }
    }
}
