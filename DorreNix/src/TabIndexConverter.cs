/*
 * Chooses which property-window tab to show for a selected tree item. Convert maps an ItemType
 * value to a Define.PropertyWindow tab constant and puts the four tag-reference kinds on one
 * shared tab. It falls back to Tab_None for container nodes, unknown numbers and input that is not
 * an int. ConvertBack does not restore the item type and returns -1.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DorreNix
{
    public class TabIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int returnValue = Define.PropertyWindow.Tab_None;

            // Only a boxed int is accepted; a boxed ItemType enum value is not an int, so it also
            // leaves Tab_None.
            if (value is int)
            {
                switch ((int)value)
                {
                    case (int)ItemType.Tag:
                        returnValue = Define.PropertyWindow.Tab_Tag;
                        break;
                    case (int)ItemType.Dataset:
                        returnValue = Define.PropertyWindow.Tab_Dataset;
                        break;
                    case (int)ItemType.DatasetTagRef:
                    case (int)ItemType.TagRef:
                    case (int)ItemType.TagRefIN:
                    case (int)ItemType.TagRefOUT:
                        returnValue = Define.PropertyWindow.Tab_TagRef;
                        break;
                    case (int)ItemType.Service:
                        returnValue = Define.PropertyWindow.Tab_Container;
                        break;
                    case (int)ItemType.Collector:
                        returnValue = Define.PropertyWindow.Tab_Collector;
                        break;
                    case (int)ItemType.CollectorRef:
                        returnValue = Define.PropertyWindow.Tab_CollectorRef;
                        break;
                    case (int)ItemType.MailBox:
                        returnValue = Define.PropertyWindow.Tab_MailBox;
                        break;
                    // Plural nodes such as Tags, Datasets and Services, plus ECI and RTedge, have
                    // no tab.
                    default:
                        returnValue = Define.PropertyWindow.Tab_None;
                        break;
                }
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return -1;
        }
    }
}
