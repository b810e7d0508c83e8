using Novapoint.Service.TaskConnector;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

/*
ALL
     Properties	            Type	            Description
     + NP_AlignmentTask	    Alignment	        The Alignment instance this wrapper is wrapping     */


namespace NovapointConnector
{
    

    /// <summary>
    /// Wraps a design alignment, holding its sampled geometry converted to model coordinates and
    /// its start and length in chainage.
    /// </summary>
    public class QuadriAlignment : QuadriImportedFeature
    {
        public string AlignmentName
        {
            get
            {
                return NP_AlignmentTask.Name;
            }
        }
        public double ChordHeight { get; set; }

        public double BC_AlignmentStart { get; private set; }
        public double BC_AlignmentLength { get; private set; }


        public List<KeyValuePair<double, Cyvovo.Novapoint.Service.Point>> FullGeometry_raw { get; private set; }

        public Alignment NP_AlignmentTask { get; set; }

        public List<KeyValuePair<double, Point>> ChainagePointPairList { get; private set; } = new List<KeyValuePair<double, Point>>();
        public List<Point> ConvertedLineVertices { get; private set; } = new List<Point>();

        public QuadriAlignment(QuadriFeature inputQuadriFeature)
        {
            TS_Feature = inputQuadriFeature;
            TS_Feature.TSName = "ALIGNMENT";
            //Getting the lowest level NovaTask, alignment wrapper returns the parent
            NP_AlignmentTask = inputQuadriFeature.NTCAlignmentTask;
        }

        /// <summary>
        /// Needs at least one converted point, or the first index throws. Start is the smaller end
        /// chainage, so a reversed alignment from 120 to 20 gives start 20 and length 100, both
        /// rounded to 5 decimals.
        /// </summary>
        public void SetAlignmentStartAndLength()
        {
            //Calculating Start and Length from Start and End chainage

            double StartChain = ChainagePointPairList[0].Key;
            double EndChain = ChainagePointPairList[ChainagePointPairList.Count - 1].Key;
            if (StartChain < EndChain) 
                BC_AlignmentStart = System.Math.Round(StartChain, 5);
            else
                BC_AlignmentStart = System.Math.Round(EndChain, 5);

            double Length = System.Math.Abs(EndChain - StartChain);
            BC_AlignmentLength = System.Math.Round(Length, 5);
        }

        public void SetAlignmentGeometry(double inputChordHeight, BasePoint inputBasepoint)
        {

            FullGeometry_raw = GetFullGeometry(inputChordHeight);
            ConvertAndSetAlignmentGeometry(FullGeometry_raw, inputBasepoint);
        }

        /// <summary>
        /// The chord height is passed as the tolerance for the angular tolerance option.
        /// </summary>
        private List<KeyValuePair<double, Cyvovo.Novapoint.Service.Point>> GetFullGeometry(double inputChordHeight)
        {
            return NP_AlignmentTask.GetFullGeometry(Alignment.CalcOption.UsingAngularTolerance, inputChordHeight);
        }


        /// <summary>
        /// Reads the FullGeometry_raw property, not its parameter, so FullGeometry_raw must be set
        /// first, which SetAlignmentGeometry does.
        /// </summary>
        private void ConvertAndSetAlignmentGeometry(List<KeyValuePair<double, Cyvovo.Novapoint.Service.Point>> inputFullgeometry, BasePoint inputBasepoint)
        {
            List<KeyValuePair<double, Tekla.Structures.Geometry3d.Point>> ConvertedChainagePointPairs
                = new List<KeyValuePair<double, Tekla.Structures.Geometry3d.Point>>();
            ChainagePointPairList = new List<KeyValuePair<double, Point>>();
            ConvertedLineVertices = new List<Point>();

            // Temp point
            Tekla.Structures.Geometry3d.Point _TSpoint = new Tekla.Structures.Geometry3d.Point();

            // Iterate through the list of Alignment Chainaige
            for (int i = 0; i < FullGeometry_raw.Count; i++)
            {

                // Chainage and NovaPoint Point pair
                KeyValuePair<double, Cyvovo.Novapoint.Service.Point> NPPoint;

                // Kill the point and its corresponding chainage in case of a weirdpoint
                if (FullGeometry_raw[i].Value.Z < -99990)
                {
                    // do nothing
                    continue;
                }
                else
                {
                    // KeyValuePair<Chainage, NPPoint>
                    NPPoint = FullGeometry_raw[i];

                    // Convert the Alignmnet points and add them to each geometry. 
                    _TSpoint = PointConverter.ConvertCoordinateToTeklaModel(NPPoint.Value, inputBasepoint);

                    //List<KeyValuePair<double, Tekla.Structures.Geometry3d.Point>>
                    ConvertedChainagePointPairs.Add(new KeyValuePair<double, Tekla.Structures.Geometry3d.Point>(NPPoint.Key, _TSpoint));

                    //Chainage geometry to be utilized elsewhere
                    ChainagePointPairList.Add(new KeyValuePair<double, Point>(NPPoint.Key, _TSpoint));

                    // This one is utilized when drawing the alignment and does not require chainage
                    ConvertedLineVertices.Add(_TSpoint);
                }
            }
        }

        /// <summary>
        /// Expects the geometry to be set already, since the brep input is built from this object.
        /// </summary>
        public void InstantiateAlignment()
        {
            this.FBrepInput = new FacetedBrepInput();
            this.FBrepInput.GenerateFacetedBrepInput(this);
            string InitialShapeName = ShapeNameHandler.CreateInitialShapeName(this.TS_Feature);

            TeklaItem = new TS_Item(InitialShapeName, this.TS_Feature.QuadriType, this.FBrepInput);
        }
    }

}
