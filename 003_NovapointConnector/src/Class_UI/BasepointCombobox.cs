/*
 * Builds the list of base points for a selection box. It holds the model's base points when the
 * model is connected and always starts with a placeholder at index 0. With no connection, the list
 * holds only the placeholder; with two base points, it holds three entries.
 */
using Tekla.Structures.Model;
using System.Collections.ObjectModel;
using System.Windows;


namespace NovapointConnector.Class_UI
{
    public static class BasepointCombobox
    {
        public static ObservableCollection<BasePoint> GetBasePoints(Model inputModelReference)
        {
            ObservableCollection<BasePoint> basePoints = new ObservableCollection<BasePoint>();

            if (inputModelReference.GetConnectionStatus())
            {
                foreach (BasePoint inputBasepoint in ProjectInfo.GetBasePoints()) 
                {
                    basePoints.Add(inputBasepoint);
                }                
            }

            basePoints.Insert(0, new BasePoint(" - please select a basepoint - "));

            return basePoints;
        }
    }
}
