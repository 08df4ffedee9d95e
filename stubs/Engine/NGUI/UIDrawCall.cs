// Stands in for NGUI's UIDrawCall: the render queue a widget's batch is drawn with.
public class UIDrawCall
{
    public int renderQueue = 3000;
    public int finalRenderQueue;
}
