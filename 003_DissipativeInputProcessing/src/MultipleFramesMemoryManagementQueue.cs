/*
 * Keeps frames in most-recently-picked order in a linked list, with a dictionary from each frame
 * to its node so a frame can be moved without searching. Frame size is width × height × 3 bytes of
 * the example frame, and the number of such frames that fit in MaxAllowableSpace caps the list.
 * When a pick grows the list past the cap, the oldest frame releases its resources. Initialize
 * must run before PickFrame, because it creates both collections.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Управляет удалением ресурсов у старых кадров.
    /// </summary>
    class MultipleFramesMemoryManagementQueue: IFrameMemoryManagementQueue
    {
        /// <summary>
        /// Информация о приоритетах.
        /// </summary>
        private LinkedList<IFrame> _priorities;


        public void Initialize(IFrame frameExample)
        {
            _priorities = new LinkedList<IFrame>();
            framePriorityMapping = new Dictionary<IFrame, LinkedListNode<IFrame>>();
            CalculateSizeOfAFrame(frameExample);
        }

        private int maxFramesAllocated;
        private int _maxAllowableSpace;
        private int sizePerOneFrame;

        private void CalculateSizeOfAFrame(IFrame exampleFrame)
        {
            // Reading Image renders the example frame, so its data must be loadable.
            Size size = exampleFrame.Image.Size;
            // For example, 640×480 gives 921600 bytes, and with 536870912 bytes allowed, 582
            // frames fit.
            int allocatable = size.Height * size.Width * 3; //RGB 
            // A budget smaller than one frame is raised to one frame, so the cap is at least 1.
            if (MaxAllowableSpace < allocatable)
                MaxAllowableSpace = allocatable;
            maxFramesAllocated = MaxAllowableSpace / allocatable;
            sizePerOneFrame = allocatable;
        }

        public void PickFrame(IFrame frame)
        {
            LinkedListNode<IFrame> onRuntime;
            framePriorityMapping.TryGetValue(frame, out onRuntime);
            if (onRuntime == null)
            {
                //frame is not in queue
                onRuntime = new LinkedListNode<IFrame>(frame);
                framePriorityMapping.Add(frame, onRuntime);
            }
            else
            {
                //frame was allocated
                _priorities.Remove(onRuntime);
            }
            // New and re-picked frames go to the front, leaving the least recently picked frame at
            // the back.
            _priorities.AddFirst(onRuntime);
            CutQueueSize();
        }

        private void CutQueueSize()
        {
            // One removal per call is enough, since each pick adds at most one node.
            if (_priorities.Count > maxFramesAllocated)
            {
                IFrame last = _priorities.Last.Value;
                last.ReleaseResources();
                framePriorityMapping.Remove(last);
                _priorities.RemoveLast();
            }
        }

        public int MaxAllowableSpace
        {
            get
            {
                return _maxAllowableSpace;
            }
            set
            {
                _maxAllowableSpace = value;
            }
        }

        /// <summary>
        /// Отображение кадров и позиций в порядке приоритетов.
        /// </summary>
        private Dictionary<IFrame, LinkedListNode<IFrame>> framePriorityMapping;
    }
}
