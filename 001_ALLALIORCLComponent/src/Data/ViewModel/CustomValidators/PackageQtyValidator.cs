/*
 * Validation attribute that compares the decorated integer with another property of the same
 * object, located by name through reflection, and fails when the operator is "IsGreaterThan" and
 * the value exceeds it.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace ALLALIO.RCLComponent.Data.ViewModel.CustomValidators
{
    public class PackageQtyValidator : ValidationAttribute
    {
        private readonly string _property;
        private readonly string _logicaOperator;

        public PackageQtyValidator(string property, string logicalOpertor)
        {
            _property = property;
            _logicaOperator = logicalOpertor;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A property name that the validated object's type lacks gives a failure naming that
            // property rather than an exception.
            PropertyInfo property = validationContext.ObjectType.GetProperty(_property);
            if (property == null)
            {
                return new ValidationResult($"Unknown property: {_property}");
            }
            object comparisonValue = property.GetValue(validationContext.ObjectInstance, null);

            // The operator is matched case-insensitively, and any other operator string always
            // passes. Example: value 12 against 10 fails, while 10 against 10 passes.
            if (_logicaOperator.ToLower() == "isgreaterthan" && (int)value > (int)comparisonValue)
            {
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
            }

            return ValidationResult.Success;
        }
    }
}
