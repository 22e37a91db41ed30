/*
 * Enum helpers: ToBool is false only for Broken, and IsAuto is true only for AutoDetect.
 */
namespace MeshGenerate.LineRender{
	public static class LineRenderMeshUtils{
		public static bool ToBool(this MeshGenerator.Modes modes){return modes != MeshGenerator.Modes.Broken;}
		public static bool IsAuto(this MeshGenerator.GenerationModes modes){return modes == MeshGenerator.GenerationModes.AutoDetect;}
	}
}
