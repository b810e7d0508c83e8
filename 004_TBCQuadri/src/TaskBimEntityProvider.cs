/*
 * Builds one BIM entity named after the task on the first request and caches it. The entity comes
 * from a single EntityRecord with a fresh Guid and a fixed transform, passed through
 * BIMEntityHierarchicalFactory and read back at index 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;

namespace TBCQuadri
{
	[ExcludeFromCodeCoverage]
	internal class TaskBimEntityProvider : ITaskBimEntityProvider
	{
		private IBIMEntity _taskBIMEntity;

		public IBIMEntity GetTaskBIMEntity(IProject project, string taskname)
		{
			// Later calls ignore both project and taskname and return the cached entity until
			// ClearTaskBIMEntity resets it.
			if (_taskBIMEntity == null)
			{
				pVector3 origin = new pVector3(0.0, 0.0, 0.0);
				pVector3 p = new pVector3(1.0, 0.0, 0.0);
				pVector3 refDir = new pVector3(0.0, 0.0, 1.0);
				pAffineTransform3 aff = new pAffineTransform3(origin, p, refDir);
				List<EntityRecord> entityRecords = new List<EntityRecord>();
				EntityRecord entityRecord = new EntityRecord(0, taskname, string.Empty, Guid.NewGuid(), aff, default(BimHierarchyType));
				entityRecords.Add(entityRecord);
				IBIMEntityHierarchicalFactory factory = new BIMEntityHierarchicalFactory(entityRecords.ToList());
				_taskBIMEntity = factory.GetBIMEntity(project, 0);
			}
			return _taskBIMEntity;
		}

		public void ClearTaskBIMEntity()
		{
			_taskBIMEntity = null;
		}
	}
}
