/*
 * Value-equality key built from an operation name and a use-case id, so two instances made from
 * the same pair compare and hash equal.
 */
using DentalData;
using System;

namespace DentalServices.Data
{
    public class InvocationId
    {
        private readonly string _value;
        public InvocationId(string operationName, string useCaseId) //e.g. GetCaseFileSpaceUsageStatusAsync, e.g. RepairNABackupsAsync
        {
            // The single joined string drives Equals, GetHashCode and ToString; ("Op", "Case")
            // gives "Op-Case".
            _value = operationName + "-" + useCaseId;
        }

        public override bool Equals(object other)
        {
            var castOther = other as InvocationId;
            return castOther != null && _value.Equals(castOther._value);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
