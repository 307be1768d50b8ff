// Stand-in for Xamarin.CommunityToolkit.Converters.CompareConverter and CompareConverter<TObject>
// (Xamarin.CommunityToolkit 1.x).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>Compares the value with ComparingValue by ComparisonOperator and gives the result as a bool.</summary>
    public class CompareConverter<TObject> : ValueConverterExtension, IValueConverter
    {
        /// <summary>
        /// Always gives a bool from the value's CompareTo(ComparingValue), for example 5 against 3
        /// with Greater gives true; unlike the toolkit's converter it has no TrueObject or
        /// FalseObject, and ConvertBack always throws.
        /// </summary>
        public enum OperatorType
        {
            NotEqual,
            Smaller,
            SmallerOrEqual,
            Equal,
            Greater,
            GreaterOrEqual
        }

        public IComparable ComparingValue { get; set; }

        public OperatorType ComparisonOperator { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IComparable comparable))
                throw new ArgumentException("Value must implement IComparable", nameof(value));

            var result = comparable.CompareTo(ComparingValue);
            switch (ComparisonOperator)
            {
                case OperatorType.NotEqual: return result != 0;
                case OperatorType.Smaller: return result < 0;
                case OperatorType.SmallerOrEqual: return result <= 0;
                case OperatorType.Equal: return result == 0;
                case OperatorType.Greater: return result > 0;
                case OperatorType.GreaterOrEqual: return result >= 0;
                default: throw new ArgumentOutOfRangeException(nameof(ComparisonOperator));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }

    public class CompareConverter : CompareConverter<object>
    {
    }
}
