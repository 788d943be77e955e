/*
 * Contract for objects that report whether they use a given sprite collection and rebuild on
 * demand.
 */
using System;

namespace tk2dRuntime
{
	public interface ISpriteCollectionForceBuild
	{
		
		Boolean UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

		
		void ForceBuild();
	}
}
