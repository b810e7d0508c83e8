namespace OpenRoadsQuadri.OpenRoads
{
    using Proxies;

    internal class MatrixOperations : IMatrixOperations
    {
        private readonly IDTransform3dProvider _transform3dProvider;
        private readonly IDVector3dProvider _vector3dProvider;
        private readonly IDMatrix3dProvider _matrix3dProvider;

        public MatrixOperations(IDTransform3dProvider transform3dProvider,
            IDVector3dProvider vector3dProvider,
            IDMatrix3dProvider matrix3dProvider)
        {
            _transform3dProvider = transform3dProvider;
            _vector3dProvider = vector3dProvider;
            _matrix3dProvider = matrix3dProvider;
        }

        /// <summary>
        ///   <para>Get world to local transformation for the provided local Z axis and origin.</para>
        /// </summary>
        /// <param name="origin">
        ///   <para>Origin for the transformation.</para>
        /// </param>
        /// <param name="localZAxis">
        ///   <para>Local z-coordinates for transformation. This will also become new local Z axis.</para>
        /// </param>
        /// <returns>
        ///   <para>Transformation object.</para>
        /// </returns>
        public IDTransform3dProxy GetWorldToLocalTransformation(IDVector3dProxy localZAxis, IDPoint3dProxy origin)
        {
            IDVector3dProxy localYAxis, localXAxis;

            //  Given Z vector, find X and Y vectors in local coord system
            if (_vector3dProvider.UnitZ.TryNormalizedCrossProduct(localZAxis, out var normalized))
            {
                localXAxis = normalized;
                // X is horizontal and unit length; Y = Z × X is unit length only if localZAxis is.
                localYAxis = localZAxis.CrossProduct(localXAxis);
            }
            else
            {
                localYAxis = _vector3dProvider.UnitY;
                localXAxis = localYAxis.CrossProduct(localZAxis);
            }

            // The translation is -M·origin, so the origin maps to (0,0,0). With identity axes and
            // origin (10,5,0), the translation is (-10,-5,0).
            var translationAsDVector3d = _vector3dProvider.CreateFromPoint(origin.Negate());
            var orientationMatrix = _matrix3dProvider.FromRows(localXAxis, localYAxis, localZAxis);
            var productOfMatrixAndVector = orientationMatrix.Multiply(translationAsDVector3d);
            return _transform3dProvider.GetWorldToLocalTransformation(orientationMatrix, productOfMatrixAndVector);
        }
    }
}
