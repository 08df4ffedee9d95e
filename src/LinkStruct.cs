namespace Assets.scripts.dalvanex
{
    // A one-way jump from one area to another; jumpPointKey is the jump point's id.
    public class LinkStruct
    {
        public int jumpPointKey;
        public int fromAreaId;
        public int toAreaId;
    }
}
