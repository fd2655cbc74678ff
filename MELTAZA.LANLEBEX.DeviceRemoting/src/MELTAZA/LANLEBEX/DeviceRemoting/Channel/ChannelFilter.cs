/*
 * Decides whether a device address and its advertising string pass two separate filters, each made
 * of a filter string and a CompareMethod. ValidateAddress and ValidateAdvertising pair a value
 * with its own settings and pass them to Validate, so both checks follow one rule: a null or empty
 * filter, or a method outside the four comparisons, lets any value pass.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    public class ChannelFilter
    {
        public enum CompareMethod
        {
            //no filter
            None =0,
            //use filter.StartsWith
            StartsWith =1,
            //use filter.EndsWith
            EndsWith =2,
            //use filter.Contains
            Contains =3,
            //use filter.Equals
            Equals = 4,
            //no filter: the name callers use to skip this check
            Either = None,
            //use filter.Equals
            Exactly = Equals
        };
        public CompareMethod AddressCompareMethod { get; set; }
        public string AddressFilter { get; set; }
        public CompareMethod AdvertisingCompareMethod { get; set; }
        public string AdvertisingFilter { get; set; }

        public bool ValidateAddress(string address)
        {
            return Validate(address,AddressFilter,AddressCompareMethod);
        }

        public bool ValidateAdvertising(string advertising)
        {
            return Validate(advertising, AdvertisingFilter, AdvertisingCompareMethod);
        }

        private bool Validate(string stringToValidate,string filterString, CompareMethod compareMethod)
        {
            bool isValid = true;
            if (!string.IsNullOrEmpty(filterString))
            {
                // Either and Exactly share the values of None and Equals, so they take the same
                // branches as those two.
                switch (compareMethod)
                {
                    case CompareMethod.Contains:
                        isValid = stringToValidate.Contains(filterString);
                        break;
                    case CompareMethod.EndsWith:
                        isValid = stringToValidate.EndsWith(filterString);
                        break;
                    case CompareMethod.Equals:
                        isValid = stringToValidate.Equals(filterString);
                        break;
                    case CompareMethod.StartsWith:
                        isValid = stringToValidate.StartsWith(filterString);
                        break;
                }
            }
            return isValid;

        }
    }
}
