/*
 * Trains a three-layer neural network over a grid of 40-unit battlefield cells, then reads from it
 * the cells it expects tracked robots to occupy. UpdateBrain runs at most once every ten ticks. It
 * marks each tracked robot's latest cell as the desired output, while the input map still holds
 * the snapshot from the previous call (all zeros on the first call). It then runs up to 200 rounds
 * of forward pass, error backpropagation and weight update, so the network learns to map the old
 * snapshot to the new one. Finally it loads the current snapshot as input and runs one forward
 * pass. Every output cell at or above 0.75 becomes a point in PredictedLocations. The weight,
 * output and error arrays are shared by layer and sized for the hidden layer, which is always the
 * widest.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using Robocode;

namespace RalvaTo.tracker
{
    class Brain
    {
        private const int LayersCount = 3;
        private const float HiddenNodesRatio = 1.5f;
        private const int InitialWeightBias = 100;
        /// <summary>
        /// The slope keeps the sigmoid shallow: a weighted input of 100 gives only about 0.46.
        /// </summary>
        private const float Slope = 0.01f;
        private const float LearningRate = 100;
        private const int LearningEpoqs = 200;
        private const float ErrorThreshold = 0.000001f;
        public const int CellSize = 40;
        private const long RefreshRate = 10;
        private const float OutputThreshold = 0.75f;


        private RobotTrackerManager m_trackerMgr;

        private Robot m_robot;

        /// <summary>
        /// Holds one value per cell in row-major order, so cell (x, y) sits at index x + y *
        /// m_inputMapWidth, as in UpdateMapWithTracker and the prediction loop.
        /// </summary>
        private float[] m_inputMap;

        private int m_inputMapWidth;
        private float[] m_outputMap;
        private float[] m_desiredOutputMap;
        private long m_lastRefreshTime;

        private float[] m_layersNodesCount;
        private int m_hiddenNodesCount;

        /// <summary>
        /// Indexed as [layer, node, node in the previous layer]; layer 0 has no incoming weights,
        /// so its slice is never read.
        /// </summary>
        private float[,,] m_weights;
        private float[,] m_nodesOutput;
        private float[,] m_errors;


        public Brain(Robot robot, RobotTrackerManager trackerMgr)
        {
            m_robot = robot;
            m_trackerMgr = trackerMgr;

            // A partial cell at the far edge counts as a whole one: an 800 by 600 field gives 20
            // columns and 15 rows, so 300 cells.
            m_inputMapWidth = (int)Math.Ceiling(robot.BattleFieldWidth / CellSize);
            m_inputMap = new float[m_inputMapWidth * (int)Math.Ceiling(robot.BattleFieldHeight / CellSize)];
            m_outputMap = new float[m_inputMap.Length];
            m_desiredOutputMap = new float[m_outputMap.Length];
            m_lastRefreshTime = 0;

            m_layersNodesCount = new float[LayersCount];
            m_layersNodesCount[0] = m_inputMap.Length;
            m_layersNodesCount[m_layersNodesCount.Length-1] = m_outputMap.Length;

            // The hidden layer has 1.5 times as many nodes as there are cells, so 300 cells give
            // 450 hidden nodes.
            m_hiddenNodesCount = (int)(m_layersNodesCount[0] * HiddenNodesRatio);
            for (int i = 1; i < m_layersNodesCount.Length - 1; i++)
            {
                m_layersNodesCount[i] = m_hiddenNodesCount;
            }

            Random rnd = new Random();
            m_weights = new float[LayersCount,m_hiddenNodesCount,m_hiddenNodesCount];
            for (int i = 1; i < m_layersNodesCount.Length; i++)
            {
                for (int j = 0; j < m_layersNodesCount[i]; j++)
                {
                    for (int k = 0; k < m_layersNodesCount[i - 1]; k++)
                    { 
                        // Random.Next excludes its upper bound, so the initial weights are whole
                        // numbers from -100 to 99.
                        m_weights[i,j,k] = rnd.Next(-InitialWeightBias, InitialWeightBias);
                    }
                }
            }

            m_nodesOutput = new float[LayersCount,m_hiddenNodesCount];
            m_errors = new float[LayersCount, m_hiddenNodesCount];

            PredictedLocations = new List<PointF>();
        }

        public void UpdateBrain()
        {
            if(m_robot.Time - m_lastRefreshTime < RefreshRate)
                return;

            m_lastRefreshTime = m_robot.Time;
            // The desired map is filled before training, while the input map is not yet refreshed,
            // so training pairs the previous snapshot with the current one.
            UpdateMapWithTracker(m_desiredOutputMap);

            for(int i = 0; i < LearningEpoqs; i++)
            {
                CalculateOuput();
                CalculateErrors();
                CalculateWeights();
                // Training stops early once the absolute value of the mean output-layer error term
                // drops below 1e-6.
                if (GetErrorAverage() < ErrorThreshold)
                    break;
            }

            // The inputs are refreshed only after training, so this forward pass feeds in the
            // current snapshot and yields the next expected one.
            UpdateMapWithTracker(m_inputMap);
            CalculateOuput();
            
            // Get the predictions
            PredictedLocations.Clear();
            for (int i = 0; i < m_outputMap.Length; i++)
            {
                if (m_outputMap[i] >= OutputThreshold)
                {
                    // A flat index is turned back into a cell: with 20 columns, index 47 gives row
                    // 2, column 7, which becomes point (280, 80), the cell's corner with the
                    // lowest x and y.
                    int row = i / m_inputMapWidth;
                    int col = i - (row * m_inputMapWidth);
                    PredictedLocations.Add(new PointF(col * CellSize, row * CellSize));
                }
            }
        }

        public List<PointF> PredictedLocations
        {
            get; private set;
        }

        private void UpdateMapWithTracker(float[] map)
        {
            // Clearing first means each robot marks only its latest cell, and two robots in one
            // cell still give a single 1.
            Array.Clear(map, 0, map.Length);
            foreach (var trackerInfo in m_trackerMgr.TrackingInfo)
            {
                // The position is cast to int before the integer division, so x = 85.3 falls into
                // column 2.
                int x = (int)trackerInfo.Value.LastPosition.Location.X / CellSize;
                int y = (int)trackerInfo.Value.LastPosition.Location.Y / CellSize;
                map[x + y * m_inputMapWidth] = 1.0f;
            }
        }

        private void CalculateOuput()
        {
            for(int i = 0; i < LayersCount; i++)
            {
                for(int j = 0; j < m_layersNodesCount[i]; j++)
                {
                    float input = 0;
                    // Layer 0 passes each input straight through the sigmoid, so an occupied cell
                    // enters as about 0.005 and an empty one as 0.
                    if (i == 0)
                    {
                        input = m_inputMap[j];
                    }
                    else
                    {
                        for(int k = 0; k < m_layersNodesCount[i-1]; k++)
                        {
                            input += m_nodesOutput[i - 1, k] * m_weights[i, j, k];
                        }
                    }
                    m_nodesOutput[i, j] = SigMoid(input);
                }
            }

            for(int i = 0; i < m_layersNodesCount[LayersCount - 1]; i++)
            {
                m_outputMap[i] = m_nodesOutput[LayersCount - 1, i];
            }
        }

        private void CalculateErrors()
        {
            for(int i = 0; i < m_outputMap.Length; i++)
            {
                // The output delta is the target minus the output, scaled by SigMoidDerivative,
                // which takes the node's output value rather than its weighted input.
                m_errors[LayersCount - 1, i] = (m_desiredOutputMap[i] - m_outputMap[i]) * SigMoidDerivative(m_nodesOutput[LayersCount - 1, i]);
            }

            // Each node's error sums the errors of the layer above, weighted by the connections
            // from this node to them, and is then scaled by the derivative.
            for(int layer = LayersCount - 2; layer >= 0; layer--)
            {
                for(int i = 0; i < m_layersNodesCount[layer]; i++)
                {
                    float sum = 0;
                    for(int j = 0; j < m_layersNodesCount[layer+1]; j++)
                    {
                        sum += m_errors[layer + 1, j] * m_weights[layer+1,j,i];
                    }
                    m_errors[layer, i] = SigMoidDerivative(m_nodesOutput[layer, i]) * sum;
                }
            }
        }

        private float GetErrorAverage()
        {
            float error = 0;
            for(int i = 0; i < m_layersNodesCount[LayersCount-1]; i++)
            {
                error += m_errors[LayersCount - 1, i];
            }
            // The signed error terms are averaged before the absolute value is taken.
            return Math.Abs(error / m_layersNodesCount[LayersCount - 1]);
        }

        private void CalculateWeights()
        {
            for(int layer = 1; layer < LayersCount; layer++)
            {
                for(int i = 0; i < m_layersNodesCount[layer]; i++)
                {
                    for(int j = 0; j < m_layersNodesCount[layer-1]; j++)
                    {
                        // A plain delta-rule step: each weight moves by 100 times the receiving
                        // node's error times the sending node's output.
                        m_weights[layer,i,j] = m_weights[layer,i,j] + LearningRate * m_errors[layer,i] * m_nodesOutput[layer-1,j];
                    }
                }
            }
        }

        public float SigMoid(float value)
        {
            // A bipolar sigmoid ranging over (-1, 1) with SigMoid(0) = 0; it equals tanh(Slope *
            // value / 2).
            return (float)(2.0d / (1 + Math.Exp(-Slope * value)) - 1);
        }

        public float SigMoidDerivative(float value)
        {
            // The argument is expected to be an already computed sigmoid output y, giving 0.5 * (1
            // - y²), which peaks at 0.5 when y = 0.
            return (float)(0.5 * (1 - Math.Pow(value, 2)));
        }

    }
}
