/*
 * Turns 32 analog source selections into text route commands for an external device, and turns the
 * device's CR LF–terminated text replies back into 32 analog feedback values. At startup,
 * FunctionMain sets the shared delimiter and then sends one status request. Each change on any of
 * the 32 source inputs goes to one shared handler, which uses the changed index as the output
 * number. Incoming serial text builds up in a buffer, and PARSEDATA takes complete lines out of
 * it. PARSEBUSY keeps one drain of that buffer running at a time.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Crestron.SimplSharpPro.CrestronThread;
using Crestron.SimplSharpPro;
using Crestron.SimplSharpPro.Diagnostics;
using Crestron.SimplSharpPro.DeviceSupport;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;

namespace UserModule_SOLTABEX
{
    public class UserModuleClass_SOLTABEX : Crestron.Logos.SplusObjects.SplusObject
    {
        static CCriticalSection g_criticalSection = new CCriticalSection();
        /// <summary>
        /// Serial and analog signals are numbered separately, so the serial input and the serial
        /// output both use index 0. The analog arrays start at 1.
        /// </summary>
        const uint FROM_DEVICE__DOLLAR____AnalogSerialInput__ = 0;
        const uint OUTPUT_SOURCE__AnalogSerialInput__ = 1;
        const uint TO_DEVICE__DOLLAR____AnalogSerialOutput__ = 0;
        const uint OUTPUT_SOURCE_FB__AnalogSerialOutput__ = 1;
        /// <summary>
        /// Set to 1 only while FROM_DEVICE__DOLLAR___OnChange_1 is draining the buffer, and back to
        /// 0 when it finishes.
        /// </summary>
        ushort PARSEBUSY = 0;
        CrestronString DELIMITER;
        BufferInput FROM_DEVICE__DOLLAR__;
        InOutArray<AnalogInput> OUTPUT_SOURCE;
        StringOutput TO_DEVICE__DOLLAR__;
        InOutArray<AnalogOutput> OUTPUT_SOURCE_FB;
        SplusNVRAM _SplusNVRAM;
        
        /// <summary>
        /// GET STATUS
        /// </summary>
        void GETSTATUS ( SplusExecutionContext __context__ )
        { 
            
            __context__.SourceCodeLine = 176;
            // Sends the request without the CR LF delimiter that route commands end with.
            MakeString ( TO_DEVICE__DOLLAR__ , "Status.") ; 
            
        }
        
        object OUTPUT_SOURCE_OnChange_0 ( Object __EventInfo__ )
        {
            SignalEventArgs __eventArgs__ = (SignalEventArgs)__EventInfo__;
            
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__eventArgs__);
                ushort X = 0;
                
                
                __context__.SourceCodeLine = 225;
                // Gives the 1-based position, 1 to 32, of the input that changed. That position is
                // used as the output number in the command.
                X = (ushort) ( GetLastModifiedArrayIndex( __eventArgs__ ) ) ; 
                __context__.SourceCodeLine = 227;
                // A source of 0 clears the output. For example, X=4 at 0 sends "4$." followed by
                // CR LF.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( OUTPUT_SOURCE[ X ] .UshortValue == 0 ))  ) ) 
                    { 
                    __context__.SourceCodeLine = 228;
                    MakeString ( TO_DEVICE__DOLLAR__ , "{0:d}{1}{2}{3}", (short)X, "$", ".", DELIMITER) ; 
                    } 
                
                else 
                    {
                    __context__.SourceCodeLine = 229;
                    // Sources 1 to 32 are routed. For example, input 4 set to 7 sends "7B4."
                    // followed by CR LF. Values above 32 send nothing.
                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( OUTPUT_SOURCE[ X ] .UshortValue <= 32 ))  ) ) 
                        { 
                        __context__.SourceCodeLine = 230;
                        MakeString ( TO_DEVICE__DOLLAR__ , "{0:d}{1}{2:d}{3}{4}", (short)OUTPUT_SOURCE[ X ] .UshortValue, "B", (short)X, ".", DELIMITER) ; 
                        } 
                    
                    }
                
                
                
            }
            catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__eventArgs__); }
            // The S+ event wrapper expects an object back, so the module returns itself.
            return this;
            
        }
        
        /// <summary>
        /// STARTSWITH FUNCTION
        /// </summary>
        ushort STARTSWITH ( SplusExecutionContext __context__, CrestronString SEARCHSTRING , CrestronString SOURCESTRING )
        { 
            
            __context__.SourceCodeLine = 180;
            // Compares the first Length(SEARCHSTRING) characters of SOURCESTRING with the prefix
            // and returns 1 or 0. An empty prefix always matches.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.Left( SOURCESTRING, Functions.Length( SEARCHSTRING ) ) == SEARCHSTRING ))  ) ) 
                { 
                __context__.SourceCodeLine = 180;
                return (ushort)( 1) ; 
                } 
            
            __context__.SourceCodeLine = 181;
            return (ushort)( 0) ; 
            
        }
        
        /// <summary>
        /// PARSEDATA
        /// </summary>
        void PARSEDATA ( SplusExecutionContext __context__ )
        {
            // Holds one reply line at a time, up to 255 ASCII characters including its delimiter.
            CrestronString TEMPSTRING;
            TEMPSTRING  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
            
            ushort PIECE = 0;
            
            ushort CHANNELSTATE = 0;
            
            
            __context__.SourceCodeLine = 190;
            // Loops while a full CR LF–terminated line is in the buffer. A partial line stays
            // there until a later change event completes it.
            while ( Functions.TestForTrue  ( ( Functions.Find( DELIMITER , FROM_DEVICE__DOLLAR__ ))  ) ) 
                { 
                __context__.SourceCodeLine = 191;
                // Takes the buffer text up to and including the first delimiter out of the buffer.
                TEMPSTRING  .UpdateValue ( Functions.Remove ( DELIMITER , FROM_DEVICE__DOLLAR__ )  ) ; 
                __context__.SourceCodeLine = 192;
                // Only lines that begin with " V" or "AV" are read. Other lines are removed and
                // dropped.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.TestForTrue ( STARTSWITH( __context__ , " V", TEMPSTRING) ) || Functions.TestForTrue ( STARTSWITH( __context__ , "AV", TEMPSTRING) )))  ) ) 
                    { 
                    __context__.SourceCodeLine = 193;
                    // A line containing "OFF" or "CLOSED" reports the output as having no source,
                    // so its feedback is 0.
                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.TestForTrue ( Functions.Find( "OFF" , TEMPSTRING ) ) || Functions.TestForTrue ( Functions.Find( "CLOSED" , TEMPSTRING ) )))  ) ) 
                        { 
                        __context__.SourceCodeLine = 194;
                        CHANNELSTATE = (ushort) ( 0 ) ; 
                        } 
                    
                    else 
                        { 
                        __context__.SourceCodeLine = 196;
                        // Remove takes the text up to and including "->" out of TEMPSTRING, and
                        // the number in that part becomes the source. For a reply holding "3->5",
                        // the source is 3 and "5" is left behind.
                        CHANNELSTATE = (ushort) ( Functions.Atoi( Functions.Remove ( "->", TEMPSTRING) ) ) ; 
                        } 
                    
                    __context__.SourceCodeLine = 198;
                    // In the routed case, this reads the number left after the arrow. In the OFF
                    // or CLOSED case, it reads the first number in the whole line. That number is
                    // the output to update.
                    PIECE = (ushort) ( Functions.Atoi( TEMPSTRING ) ) ; 
                    __context__.SourceCodeLine = 199;
                    // The feedback array is indexed 1 to 32; a reply naming no output in that range
                    // is dropped.
                    if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( (PIECE >= 1) && (PIECE <= 32) ))  ) ) 
                        OUTPUT_SOURCE_FB[ PIECE ]  .Value = (ushort) ( CHANNELSTATE ) ; 
                    } 
                
                __context__.SourceCodeLine = 190;
                } 
            
            
        }
        
        object FROM_DEVICE__DOLLAR___OnChange_1 ( Object __EventInfo__ )
        {
            SignalEventArgs __eventArgs__ = (SignalEventArgs)__EventInfo__;
            
            try
            {
                // Starts the S+ thread context used by the calls below.
                SplusExecutionContext __context__ = SplusThreadStartCode(__eventArgs__);
                __context__.SourceCodeLine = 236;
                // Guards against a second change event re-entering the parse while one is already
                // draining the buffer. Only the handler that set the flag clears it.
                if ( Functions.TestForTrue  ( ( Functions.Not( PARSEBUSY ))  ) ) 
                    { 
                    __context__.SourceCodeLine = 237;
                    PARSEBUSY = (ushort) ( 1 ) ; 
                    __context__.SourceCodeLine = 238;
                    // Drains every complete line now in the buffer before the flag is cleared.
                    PARSEDATA (  __context__  ) ; 
                    __context__.SourceCodeLine = 240;
                    PARSEBUSY = (ushort) ( 0 ) ; 
                    } 
                
            }
            catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__eventArgs__); }
            return this;
            
        }
        
        public override object FunctionMain (  object __obj__ ) 
            { 
            try
            {
                // Starts the main S+ context. FunctionMain runs once after LogosSplusInitialize
                // has created the signals.
                SplusExecutionContext __context__ = SplusFunctionMainStartCode();
                
                __context__.SourceCodeLine = 286;
                // The delimiter must be set before any reply is parsed or any route is sent,
                // because both depend on it. Its capacity of 2 holds exactly CR LF.
                DELIMITER  .UpdateValue ( Functions.Chr( 13 ) + Functions.Chr( 10 )  ) ; 
                __context__.SourceCodeLine = 291;
                // Blocks until the program's signals are initialized, so the status request is
                // sent only after that.
                WaitForInitializationComplete ( ) ; 
                __context__.SourceCodeLine = 293;
                // Asks the device for its current state, and the reply fills the feedback outputs
                // through PARSEDATA.
                GETSTATUS (  __context__  ) ; 
                
                
            }
            catch (Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(); }
            return __obj__;
            
            }
            
        public override void LogosSplusInitialize()
        {
            // Standard S+ setup for host name resolution.
            SocketInfo __socketinfo__ = new SocketInfo( 1, this );
            InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
            _SplusNVRAM = new SplusNVRAM( this );
            
            // Created with room for 2 characters only, which FunctionMain fills with CR LF.
            DELIMITER  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 2, this );
            // Builds the 32 source inputs. The module reads them only through
            // OUTPUT_SOURCE_OnChange_0.
            OUTPUT_SOURCE = new InOutArray<AnalogInput>( 32, this );
            for( uint i = 0; i < 32; i++ )
            {
                // InOutArray is 1-based, so slot i+1 holds signal index i+1. The 32 inputs are
                // numbered 1 to 32 for both routing and feedback.
                OUTPUT_SOURCE[i+1] = new AnalogInput( OUTPUT_SOURCE__AnalogSerialInput__ + i, OUTPUT_SOURCE__AnalogSerialInput__, this );
                m_AnalogInputList.Add( OUTPUT_SOURCE__AnalogSerialInput__ + i, OUTPUT_SOURCE[i+1] );
            }
            
            // Builds the 32 feedback outputs on analog indexes 1 to 32. PARSEDATA writes to them
            // by output number.
            OUTPUT_SOURCE_FB = new InOutArray<AnalogOutput>( 32, this );
            for( uint i = 0; i < 32; i++ )
            {
                // As with the inputs, array slot i+1 gets signal index i+1.
                OUTPUT_SOURCE_FB[i+1] = new AnalogOutput( OUTPUT_SOURCE_FB__AnalogSerialOutput__ + i, this );
                m_AnalogOutputList.Add( OUTPUT_SOURCE_FB__AnalogSerialOutput__ + i, OUTPUT_SOURCE_FB[i+1] );
            }
            
            TO_DEVICE__DOLLAR__ = new StringOutput( TO_DEVICE__DOLLAR____AnalogSerialOutput__, this );
            m_StringOutputList.Add( TO_DEVICE__DOLLAR____AnalogSerialOutput__, TO_DEVICE__DOLLAR__ );
            
            // Incoming device text is kept in a 1024-character buffer until PARSEDATA removes
            // complete lines.
            FROM_DEVICE__DOLLAR__ = new BufferInput( FROM_DEVICE__DOLLAR____AnalogSerialInput__, 1024, this );
            m_StringInputList.Add( FROM_DEVICE__DOLLAR____AnalogSerialInput__, FROM_DEVICE__DOLLAR__ );
            
            
            // All 32 inputs share one handler. The handler finds out which input changed from its
            // event arguments, not from separate methods.
            for( uint i = 0; i < 32; i++ )
                OUTPUT_SOURCE[i+1].OnAnalogChange.Add( new InputChangeHandlerWrapper( OUTPUT_SOURCE_OnChange_0, false ) );
            // Every serial change can start a parse. PARSEBUSY stops a second one from running
            // while the first is still draining the buffer.
            FROM_DEVICE__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( FROM_DEVICE__DOLLAR___OnChange_1, false ) );
            _SplusNVRAM.PopulateCustomAttributeList( true );
            
            NVRAM = _SplusNVRAM;
            
        }
        
        public override void LogosSimplSharpInitialize()
        {
            
            
        }
        
        /// <summary>
        /// Passes the instance identity and string encoding to the S+ base object.
        /// </summary>
        public UserModuleClass_SOLTABEX ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
        
        /// <summary>
        /// Null check function
        /// </summary>
        public int IsNull(object obj)
        {
            // Returns 1 for null and 0 otherwise, in the integer style S+ uses for true and false.
            if (obj == null) return 1;
            else return 0;
        }
        
        
        /// <summary>
        /// An empty structure, so the module keeps no values in NVRAM.
        /// </summary>
        [SplusStruct(-1, true, false)]
        
        public class SplusNVRAM : SplusStructureBase
        {
        
            public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
            
        }
        
        /// <summary>
        /// Wraps CEvent so that each bool result is returned as the integer 1 or 0 that S+ uses.
        /// </summary>
        public class __CEvent__ : CEvent
        {
            public __CEvent__() {}
            public void Close() { base.Close(); }
            public int Reset() { return base.Reset() ? 1 : 0; }
            public int Set() { return base.Set() ? 1 : 0; }
            public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
        }
        /// <summary>
        /// Wraps CMutex the same way, returning 1 or 0 from WaitForMutex.
        /// </summary>
        public class __CMutex__ : CMutex
        {
            public __CMutex__() {}
            public void Close() { base.Close(); }
            public void ReleaseMutex() { base.ReleaseMutex(); }
            public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
        }
    };
}
