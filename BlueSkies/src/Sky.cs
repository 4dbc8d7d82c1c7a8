/*
 * Drives a sky dome object's shader each frame. initialize finds the scene object named by
 * SKYDOME_OBJECT and fills a static colour-conversion matrix. update then pushes a fixed colour,
 * that matrix and a series of named Vector4 values from the SilverLining object held by
 * BlueSkiesManager into the dome's material. It ends by moving the dome in front of the main
 * camera. initialize must run before update, because every step of update reaches through
 * _skyDome.
 */
using System;
using UnityEngine;

namespace BlueSkies
{
    public class Sky : ISky
    {
        /************************************************************************/
        /* Constructors & Deconstructors                                        */
        /************************************************************************/
        public Sky()
        {

        }

        ~Sky()
        {

        }

        /// <summary>
        /// Locate the sky dome Game Object, setup static matrices
        /// </summary>
        public bool initialize()
        {
            // This is set to false when the lookup fails, but the matrix is still filled before
            // the result is returned.
            bool success = true;

            // Locate the sky dome Game Object
            _skyDome = GameObject.Find(SKYDOME_OBJECT);
            // GameObject.Find returns null when no active object has that name, and update would
            // then throw on its first use of _skyDome.
            if (_skyDome == null)
            {
                success = false;
                Debug.LogError("Failed to find GameObject '" + SKYDOME_OBJECT + "'");
            }

            // Set one-time variables
            _XYZ2RGB4[0, 0] = 3.240479f;
            _XYZ2RGB4[0, 1] = -0.969256f;
            _XYZ2RGB4[0, 2] = 0.055648f;
            _XYZ2RGB4[0, 3] = 0;

            _XYZ2RGB4[1, 0] = -1.53715f;
            _XYZ2RGB4[1, 1] = 1.875992f;
            _XYZ2RGB4[1, 2] = -0.204043f;
            _XYZ2RGB4[1, 3] = 0;

            _XYZ2RGB4[2, 0] = -0.498535f;
            _XYZ2RGB4[2, 1] = 0.041556f;
            _XYZ2RGB4[2, 2] = 1.057311f;
            _XYZ2RGB4[2, 3] = 0;

            // The fourth row and column are those of the identity, so w passes through unchanged
            // and no translation is added.
            _XYZ2RGB4[3, 0] = 0;
            _XYZ2RGB4[3, 1] = 0;
            _XYZ2RGB4[3, 2] = 0;
            _XYZ2RGB4[3, 3] = 1;

            return success;
        }

        public void update()
        {
            updateTheColor();

            updateXYZtoRGB();

            // Each name is both the key asked of SilverLining and the shader property written, so
            // both sides must use the same spelling.
            updateUniform("sunPos");
            updateUniform("xPerezABC");
            updateUniform("xPerezDE");
            updateUniform("yPerezABC");
            updateUniform("yPerezDE");
            updateUniform("YPerezABC");
            updateUniform("YPerezDE");
            updateUniform("sunPerez");
            updateUniform("zenithPerez");
            updateUniform("sunPos");

            updateUniform("luminanceScales");
            updateUniform("kAndLdmax");
            updateUniform("overcast");
            updateUniform("fog");
            updateUniform("HosekRadiances");
            updateUniform("XHosekABC");
            updateUniform("XHosekDEF");
            updateUniform("XHosekGHI");
            updateUniform("YHosekABC");
            updateUniform("YHosekDEF");
            updateUniform("YHosekGHI");
            updateUniform("ZHosekABC");
            updateUniform("ZHosekDEF");
            updateUniform("ZHosekGHI");

            // This runs after all material values are set. It uses Camera.main, which Unity
            // returns as null when no camera is tagged MainCamera.
            placeInfrontOfCamera();
        }

        /************************************************************************/
        /*                                                                      */
        /* Internal methods                                                     */
        /*                                                                      */
        /************************************************************************/

        /// <summary>
        /// Move the sky dome in front of the main camera
        /// </summary>
        void placeInfrontOfCamera()
        {
            float distInfrontCamera = 10;


            // Move the skydome in front of the camera
            Vector3 offset = Camera.main.transform.forward * distInfrontCamera;
            _skyDome.transform.position = Camera.main.transform.position + offset;
        }

        void updateTheColor()
        {
            _skyDome.GetComponent<Renderer>().material.SetColor("theColor", Color.cyan);
        }

        /// <summary>
        ///  Passes the XYZ to RGB conversion matrix to the sky dome material.
        /// </summary> 
        void updateXYZtoRGB()
        {
            _skyDome.GetComponent<Renderer>().material.SetMatrix("XYZtoRGB", _XYZ2RGB4);
        }

        void updateUniform(string name)
        {
            Vector4 value;
            // If the lookup fails, the material keeps whatever value it held before and only an
            // error is logged. The remaining uniforms in update are still processed.
            if (BlueSkiesManager.Instance().SilverLining.getUniformVector4(name, out value))
            {
                _skyDome.GetComponent<Renderer>().material.SetVector(name, value);
                return;
            }

            Debug.LogError("Failed to retrieve Uniform Vector4 '" + name + "'");
        }

        /************************************************************************/
        /* Member data                                                          */
        /*                                                                      */
        /************************************************************************/
        static readonly string SKYDOME_OBJECT = "Skydome";
        /// <summary>
        /// This field is static, so every Sky instance shares one matrix and each call to
        /// initialize rewrites the same values.
        /// </summary>
        static Matrix4x4 _XYZ2RGB4 = new Matrix4x4();

        GameObject _skyDome;
    }
}
