// Stand-in for Revit's custom export API (Autodesk.Revit.DB, RevitAPI.dll): CustomExporter walks a
// 3D view's document and calls the export context as Revit does. Revit itself does not run here.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's RenderNodeAction also has Skip, which lets the context pass over a node. Only
    /// Proceed exists in this stub, so every Begin call here lets the walk go on.
    /// </summary>
    public enum RenderNodeAction
    {
        Proceed
    }

    public class ViewNode
    {
        public int LevelOfDetail { get; set; }
    }

    public class InstanceNode
    {
        readonly Transform transform;

        public InstanceNode(Transform transform)
        {
            this.transform = transform;
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }

    public class LinkNode
    {
        readonly Document document;
        readonly Transform transform;

        public LinkNode(Document document, Transform transform)
        {
            this.document = document;
            this.transform = transform;
        }

        public Document GetDocument()
        {
            return document;
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }

    public class MaterialNode
    {
        public MaterialNode(ElementId materialId)
        {
            MaterialId = materialId;
        }

        public ElementId MaterialId { get; private set; }
    }

    public class RPCNode
    {
    }

    public class FaceNode
    {
    }

    public class LightNode
    {
    }

    public class DaylightPortalNode
    {
    }

    public interface IExportContext
    {
        bool Start();
        void Finish();
        bool IsCanceled();
        RenderNodeAction OnViewBegin(ViewNode node);
        void OnViewEnd(ElementId elementId);
        RenderNodeAction OnElementBegin(ElementId elementId);
        void OnElementEnd(ElementId elementId);
        RenderNodeAction OnInstanceBegin(InstanceNode node);
        void OnInstanceEnd(InstanceNode node);
        RenderNodeAction OnLinkBegin(LinkNode node);
        void OnLinkEnd(LinkNode node);
        RenderNodeAction OnFaceBegin(FaceNode node);
        void OnFaceEnd(FaceNode node);
        void OnRPC(RPCNode node);
        void OnLight(LightNode node);
        void OnMaterial(MaterialNode node);
        void OnPolymesh(PolymeshTopology node);
    }

    public class CustomExporter : IDisposable
    {
        readonly Document document;
        readonly IExportContext context;

        public CustomExporter(Document document, IExportContext context)
        {
            this.document = document;
            this.context = context;
        }

        public bool IncludeGeometricObjects { get; set; }

        public void Export(View3D view)
        {
            if (!context.Start())
                return;
            if (context.OnViewBegin(new ViewNode()) == RenderNodeAction.Proceed)
                ExportElements(document);
            context.OnViewEnd(view.Id);
            context.Finish();
        }

        /// <summary>
        /// Model elements (not views, materials or assets) in order, then each link instance, whose
        /// linked document's elements come between OnLinkBegin and OnLinkEnd inside the instance's
        /// OnElementBegin and OnElementEnd. Returns false once the context cancels.
        /// </summary>
        bool ExportElements(Document source)
        {
            foreach (Element element in source.Elements.Where(e => e.GetType() == typeof(Element)))
            {
                if (context.IsCanceled())
                    return false;
                if (context.OnElementBegin(element.Id) == RenderNodeAction.Proceed)
                {
                    InstanceNode instance = element.Placement == null ? null : new InstanceNode(element.Placement);
                    if (instance == null || context.OnInstanceBegin(instance) == RenderNodeAction.Proceed)
                    {
                        if (element.IsRPC)
                        {
                            context.OnRPC(new RPCNode());
                        }
                        else if (element.Mesh != null)
                        {
                            context.OnMaterial(new MaterialNode(element.MaterialId));
                            context.OnPolymesh(element.Mesh);
                        }
                    }
                    if (instance != null)
                        context.OnInstanceEnd(instance);
                }
                context.OnElementEnd(element.Id);
            }
            foreach (RevitLinkInstance instance in source.Elements.OfType<RevitLinkInstance>())
            {
                bool canceled = false;
                if (context.OnElementBegin(instance.Id) == RenderNodeAction.Proceed)
                {
                    canceled = context.OnLinkBegin(instance.Link) == RenderNodeAction.Proceed && !ExportElements(instance.Link.GetDocument());
                    context.OnLinkEnd(instance.Link);
                }
                context.OnElementEnd(instance.Id);
                if (canceled)
                    return false;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }
}
