/*
 * Checks how QuadriVersionProvider classifies the versions that ServerDesk reports, set directly
 * through SetVersions, and what it reports when no model server folder is configured.
 */
using System;
using ModelServer;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Xunit;

namespace ConnectorCommon.Tests
{
    [Collection("ModelServer")]
    public class QuadriVersionProviderTests : ModelServerTest
    {
        private readonly QuadriVersionProvider _provider = new QuadriVersionProvider();

        [Fact]
        public void Quadri2020AndOlderAreTheMajorVersionsUpTo20()
        {
            ServerDesk.SetVersions(new Version(20, 1, 40000, 0), new Version(20, 1, 40000, 0));
            Assert.True(_provider.IsQuadri2020OrPrevious());
            // The major number decides here: 20 counts as Quadri 2020 or earlier, and 21 does not.
            ServerDesk.SetVersions(new Version(21, 0, 1, 0), new Version(21, 0, 1, 0));
            Assert.False(_provider.IsQuadri2020OrPrevious());
        }

        [Fact]
        public void ExtendedDesignCurveNeedsA22BuildAfter30378()
        {
            // Major 22 needs a build above 30378, so 30378 itself is refused and 30379 passes;
            // major 23 passes even with build 100.
            ServerDesk.SetVersions(new Version(22, 0, 30378, 0), new Version(22, 0, 30378, 0));
            Assert.False(_provider.SupportsExtendedDesignCurve());
            ServerDesk.SetVersions(new Version(22, 0, 30379, 0), new Version(22, 0, 30379, 0));
            Assert.True(_provider.SupportsExtendedDesignCurve());
            ServerDesk.SetVersions(new Version(23, 0, 100, 0), new Version(23, 0, 100, 0));
            Assert.True(_provider.SupportsExtendedDesignCurve());
        }

        [Fact]
        public void VersionOfAServerThatIsNotRunningIsUnknown()
        {
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);

            Assert.Equal(new Version(0, 0, 0, 0), _provider.QuadriMainApplicationVersion());
            Assert.Equal("Quadri 0.0.0.0 (Task Connector 0.0.0.0)", _provider.Version());
        }
    }
}
