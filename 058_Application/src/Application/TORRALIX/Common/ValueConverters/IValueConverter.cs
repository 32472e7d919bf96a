/*
 * A contract that converts one untyped object value into another.
 */
namespace Application.TORRALIX.Common.ValueConverters
{
 
    public interface IValueConverter
    {
        object Convert(object value);
    }


}
