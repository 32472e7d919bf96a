/*
 * Contract for converting one untyped object value into another untyped value.
 */
namespace Application.TORRALIX.Common.ValueConverters;

public interface IValueConverter
{
    object Convert(object value);
}
