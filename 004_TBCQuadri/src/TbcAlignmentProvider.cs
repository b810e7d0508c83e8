using System;
using System.Collections.Generic;
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using Cyvovo.Novapoint.Service;
using Trimble.Vce.Alignment;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces.Client;
using Exception = System.Exception;

namespace TBCQuadri
{
	/// <summary>
	/// Chooses between the server's complete alignment info and the geometry already carried by the
	/// Alignment object.
	/// </summary>
	internal class TbcAlignmentProvider : ITbcAlignmentProvider
	{
		private readonly ILogger _logger;
		private readonly IQuadriVersion _quadriVersion;

		public TbcAlignmentProvider([KeyFilter("Quadri")] ILogger logger, IQuadriVersion quadriVersion)
		{
			_logger = logger;
			_quadriVersion = quadriVersion;
		}

		/// <summary>
		/// Adds a breakline along the polyseg to the project; a null polyseg gives no breakline.
		/// </summary>
		public Breakline CreateBreakline(IProject proj, PolySeg hps)
		{
			if (hps == null)
			{
				return null;
			}
			return ((Project)proj).Add(new Breakline(hps));
		}

		/// <summary>
		/// The profile runs through the PI points (station, elevation). With containsParabola its
		/// vertical curves are parabolas, otherwise circular arcs, each with the radius given for
		/// its PI.
		/// </summary>
		public ProfileView CreateAlignment(IProject proj, PolySeg hps, List<Point3D> PIlist, List<double> radiuslist, bool containsParabola)
		{
			PolySeg vps = containsParabola ? AlignmentPolysegHelpers.CreateVerticalParabolasPoly(PIlist, radiuslist) : AlignmentPolysegHelpers.CreateVerticalArcsPoly(PIlist, radiuslist);
			return CreateAlignment(proj, hps, vps);
		}

		/// <summary>
		/// Adds an alignment with the plan polyseg and the profile (station, elevation) to the
		/// project.
		/// </summary>
		public ProfileView CreateAlignment(IProject proj, PolySeg hps, PolySeg vps)
		{
			return ((Project)proj).Add(new ProfileView(hps, vps));
		}

		public bool GetAlignmentGeometry(Guid alignmentTaskGuid, Alignment al, out List<HorizontalAlignmentElement> hor, out List<VerticalAlignmentElement> ver, out List<VerticalAlignmentPIElement> verPI, out string name)
		{
			hor = new List<HorizontalAlignmentElement>();
			ver = new List<VerticalAlignmentElement>();
			verPI = new List<VerticalAlignmentPIElement>();
			name = "Alignment default";
			_quadriVersion.VersionNumbers(out var systemVersion, out _, out _);
			try
			{
				try
				{
					// Only systems newer than major 22 build 30378 are asked for complete info;
					// older ones go straight to the Alignment lists.
					if (systemVersion.Major > 22 || (systemVersion.Major == 22 && systemVersion.Build > 30378))
					{
						// On success this returns at once, even if the server gave empty lists.
						TaskConnectionManager.GetAlignmentCompleteInfo(alignmentTaskGuid, out name, out var _, out var _, out hor, out ver, out verPI, out var _);
						return true;
					}
				}
				catch
				{
				}

				// Any failure inside the server call is swallowed; if it left ver empty, the lists
				// from al are used instead. If the call had already filled ver and then threw,
				// false is returned.
				if (ver.Count == 0)
				{
					hor = al.HorizontalAlignmentElementList;
					ver = al.VerticalAlignmentElementList;
					verPI = al.VerticalAlignmentPIElementList;
					name = al.Name;
					return true;
				}

				return false;
			}
			catch (Exception e)
			{
				_logger.LogError(e, "UnknownError");
				return false;
			}
		}
	}
}
