namespace UnityClient.Hud
{
    /// <summary>An icon on the radar that follows a scene object (RadarIcon).</summary>
    public interface IMapElement
    {
        void SetType(RadarTypeElement type);
        void Reposition();
    }
}
