/*
 * Implements the effect editor window: a preview box surrounded by buttons, checkboxes and number
 * boxes that edit the emitters of one effect held in native memory through the Native wrapper. The
 * selected row of emitterList supplies the index that every per-emitter handler passes to
 * Native.GetEmitterData. Because of that, effectData, effect and the list rows must stay in the
 * same order. Curve buttons open CurveForm windows chained into cFormList, and the delete and
 * life-span handlers walk that list to close or refresh them. Mouse handlers turn drags and wheel
 * turns into camera calls on backend, and the resize handlers keep the native graphics surface and
 * viewport matched to renderBox.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace PSEditor
{
	public partial class EditorForm : Form
	{
		/// <summary>
		/// Saves to the path held in currentFile, or falls back to SaveAs when that path is empty.
		/// The path is read straight from the native string's memory: the unsigned value at byte 16
		/// is its length, and the value at byte 20 decides where the characters are stored.
		/// </summary>
		public unsafe void Save()
		{
			// A length of 0 means no file has been chosen yet, so the user is asked for one.
			if (*(uint*)((byte*)currentFile + 16) < 1U)
			{
				SaveAs();
			}
			else
			{
				sbyte* path;
				// When the value at byte 20 is 16 or more, the first field is a pointer to the
				// characters. Below that, for example 15, the characters sit inline at the start
				// of the struct, so path points at currentFile itself.
				if (*(uint*)((byte*)currentFile + 20) >= 16U)
				{
					path = *(sbyte**)currentFile;
				}
				else
				{
					path = (sbyte*)currentFile;
				}
				// The effect data is written through sourceFileSystem, not through fileSystem or
				// databaseFileSystem.
				Native.SaveEffect(effectData, path, sourceFileSystem);
			}
		}

		/// <summary>
		/// Creates, positions and wires every control, then attaches the Options menu and the 25 ms
		/// render timer. Layout of each group box and initialization of each NumericUpDown are
		/// suspended first and resumed at the end, so a new control belongs between those brackets.
		/// Decimal values are given as raw bits, where 65536 in the last slot means one decimal
		/// place: {1,0,0,65536} is 0.1 and {100,0,0,65536} is 10.0. Many emitter controls start
		/// disabled, and DisableButtons switches them. The order of the emitterTypeBox items
		/// matters, because its SelectedIndex is the value stored in the emitter.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			deleteEmittorButton = new Button();
			createButton = new Button();
			emitterList = new ListView();
			groupBox2 = new GroupBox();
			orientVerticallyBox = new CheckBox();
			motionOrientBox = new CheckBox();
			frictionButton = new Button();
			randomOrientationBox = new CheckBox();
			velocityStretchButton = new Button();
			twirlSpeedButton = new Button();
			particleSizeButton = new Button();
			gravityButton = new Button();
			particleColorButton = new Button();
			rotationSpeedButton = new Button();
			label5 = new Label();
			particleLifeSpanUpDown = new NumericUpDown();
			emitLocallyBox = new CheckBox();
			groupBox1 = new GroupBox();
			shaderLabel = new Label();
			shaderPickButton = new Button();
			dropDecalLabel = new Label();
			dropDecalPickButton = new Button();
			dropDecalClearButton = new Button();
			initialZRotUpDown = new NumericUpDown();
			initialYRotUpDown = new NumericUpDown();
			label6 = new Label();
			initialXRotUpDown = new NumericUpDown();
			flattenMotionBox = new CheckBox();
			label3 = new Label();
			implodeBox = new CheckBox();
			textureLabel = new Label();
			renderCheckBox = new CheckBox();
			loopingBox = new CheckBox();
			emitterSizeButton = new Button();
			label4 = new Label();
			emitterTypeBox = new ComboBox();
			forceButton = new Button();
			emissionSpeedButton = new Button();
			emitterNameBox = new TextBox();
			texturePickButton = new Button();
			label2 = new Label();
			angleButton = new Button();
			xOffsetButton = new Button();
			yOffsetButton = new Button();
			zOffsetButton = new Button();
			zRotButton = new Button();
			yRotButton = new Button();
			xRotButton = new Button();
			label7 = new Label();
			emitterLifeSpanUpDown = new NumericUpDown();
			FPSUpDown = new NumericUpDown();
			simFlightBox = new CheckBox();
			debugLinesBox = new CheckBox();
			renderBox = new PictureBox();
			runSystemButton = new Button();
			groupBox3 = new GroupBox();
			cloneButton = new Button();
			mainMenu1 = new MainMenu(components);
			optionsItem = new MenuItem();
			insertEntityItem = new MenuItem();
			removeEntityItem = new MenuItem();
			backgroundColorItem = new MenuItem();
			reloadResourcesItem = new MenuItem();
			insertBackgroundImageItem = new MenuItem();
			renderTimer = new Timer(components);
			backgroundColorDialog = new ColorDialog();
			GlobalOptions = new GroupBox();
			resetCameraButton = new Button();
			maxParticlesLabel = new Label();
			label9 = new Label();
			numParticlesLabel = new Label();
			label1 = new Label();
			pauseCheckBox = new CheckBox();
			lightOptionsBox = new GroupBox();
			lightImportantCheckbox = new CheckBox();
			lightSimpleCheckBox = new CheckBox();
			offDuringDayCheckbox = new CheckBox();
			lightShadowsCheckBox = new CheckBox();
			lightRadiusButton = new Button();
			lightColorButton = new Button();
			lightEnabledCheckBox = new CheckBox();
			notifyIcon1 = new NotifyIcon(components);
			notifyIcon2 = new NotifyIcon(components);
			groupBox2.SuspendLayout();
			((ISupportInitialize)particleLifeSpanUpDown).BeginInit();
			groupBox1.SuspendLayout();
			((ISupportInitialize)initialZRotUpDown).BeginInit();
			((ISupportInitialize)initialYRotUpDown).BeginInit();
			((ISupportInitialize)initialXRotUpDown).BeginInit();
			((ISupportInitialize)emitterLifeSpanUpDown).BeginInit();
			((ISupportInitialize)FPSUpDown).BeginInit();
			((ISupportInitialize)renderBox).BeginInit();
			groupBox3.SuspendLayout();
			GlobalOptions.SuspendLayout();
			lightOptionsBox.SuspendLayout();
			SuspendLayout();
			deleteEmittorButton.Location = new Point(134, 480);
			deleteEmittorButton.Name = "deleteEmittorButton";
			deleteEmittorButton.Size = new Size(106, 28);
			deleteEmittorButton.TabIndex = 18;
			deleteEmittorButton.Text = "Delete";
			deleteEmittorButton.Click += deleteEmittorButton_Click;
			createButton.Location = new Point(19, 443);
			createButton.Name = "createButton";
			createButton.Size = new Size(221, 28);
			createButton.TabIndex = 17;
			createButton.Text = "Create New";
			createButton.Click += createButton_Click;
			emitterList.AutoArrange = false;
			emitterList.FullRowSelect = true;
			emitterList.GridLines = true;
			emitterList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			emitterList.HideSelection = false;
			emitterList.Location = new Point(10, 18);
			emitterList.MultiSelect = false;
			emitterList.Name = "emitterList";
			emitterList.Size = new Size(230, 416);
			emitterList.TabIndex = 0;
			emitterList.UseCompatibleStateImageBehavior = false;
			emitterList.View = View.List;
			emitterList.SelectedIndexChanged += emitterList_SelectedIndexChanged;
			groupBox2.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			groupBox2.Controls.Add(orientVerticallyBox);
			groupBox2.Controls.Add(motionOrientBox);
			groupBox2.Controls.Add(frictionButton);
			groupBox2.Controls.Add(randomOrientationBox);
			groupBox2.Controls.Add(velocityStretchButton);
			groupBox2.Controls.Add(twirlSpeedButton);
			groupBox2.Controls.Add(particleSizeButton);
			groupBox2.Controls.Add(gravityButton);
			groupBox2.Controls.Add(particleColorButton);
			groupBox2.Controls.Add(rotationSpeedButton);
			groupBox2.Controls.Add(label5);
			groupBox2.Controls.Add(particleLifeSpanUpDown);
			groupBox2.Location = new Point(682, 526);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new Size(393, 157);
			groupBox2.TabIndex = 23;
			groupBox2.TabStop = false;
			groupBox2.Text = "Particle Options";
			orientVerticallyBox.Location = new Point(278, 18);
			orientVerticallyBox.Name = "orientVerticallyBox";
			orientVerticallyBox.Size = new Size(125, 26);
			orientVerticallyBox.TabIndex = 53;
			orientVerticallyBox.Text = "Orient Vertically";
			orientVerticallyBox.CheckedChanged += orientVerticallyBox_CheckedChanged;
			motionOrientBox.Enabled = false;
			motionOrientBox.Location = new Point(269, 120);
			motionOrientBox.Name = "motionOrientBox";
			motionOrientBox.Size = new Size(110, 28);
			motionOrientBox.TabIndex = 50;
			motionOrientBox.Text = "Motion Orient";
			motionOrientBox.CheckedChanged += motionOrientBox_CheckedChanged;
			frictionButton.DialogResult = DialogResult.Ignore;
			frictionButton.Enabled = false;
			frictionButton.Location = new Point(10, 120);
			frictionButton.Name = "frictionButton";
			frictionButton.Size = new Size(105, 28);
			frictionButton.TabIndex = 52;
			frictionButton.Text = "Friction";
			frictionButton.Click += frictionButton_Click;
			randomOrientationBox.Enabled = false;
			randomOrientationBox.Location = new Point(125, 120);
			randomOrientationBox.Name = "randomOrientationBox";
			randomOrientationBox.Size = new Size(153, 28);
			randomOrientationBox.TabIndex = 51;
			randomOrientationBox.Text = "Random Orientation";
			randomOrientationBox.CheckedChanged += randomOrientationBox_CheckedChanged;
			velocityStretchButton.Enabled = false;
			velocityStretchButton.Location = new Point(278, 83);
			velocityStretchButton.Name = "velocityStretchButton";
			velocityStretchButton.Size = new Size(106, 28);
			velocityStretchButton.TabIndex = 28;
			velocityStretchButton.Text = "Stretch";
			velocityStretchButton.Click += velocityStretchButton_Click;
			twirlSpeedButton.DialogResult = DialogResult.Ignore;
			twirlSpeedButton.Enabled = false;
			twirlSpeedButton.Location = new Point(278, 46);
			twirlSpeedButton.Name = "twirlSpeedButton";
			twirlSpeedButton.Size = new Size(106, 28);
			twirlSpeedButton.TabIndex = 27;
			twirlSpeedButton.Text = "Twirl";
			twirlSpeedButton.Click += twirlSpeedButton_Click;
			particleSizeButton.Location = new Point(10, 46);
			particleSizeButton.Name = "particleSizeButton";
			particleSizeButton.Size = new Size(105, 28);
			particleSizeButton.TabIndex = 13;
			particleSizeButton.Text = "Size";
			particleSizeButton.Click += particleSizeButton_Click;
			gravityButton.Location = new Point(144, 83);
			gravityButton.Name = "gravityButton";
			gravityButton.Size = new Size(106, 28);
			gravityButton.TabIndex = 18;
			gravityButton.Text = "Gravity ";
			gravityButton.Click += gravityButton_Click;
			particleColorButton.Location = new Point(10, 83);
			particleColorButton.Name = "particleColorButton";
			particleColorButton.Size = new Size(105, 28);
			particleColorButton.TabIndex = 15;
			particleColorButton.Text = "Color/Alpha";
			particleColorButton.Click += particleColorButton_Click;
			rotationSpeedButton.DialogResult = DialogResult.Ignore;
			rotationSpeedButton.Enabled = false;
			rotationSpeedButton.Location = new Point(144, 46);
			rotationSpeedButton.Name = "rotationSpeedButton";
			rotationSpeedButton.Size = new Size(106, 28);
			rotationSpeedButton.TabIndex = 14;
			rotationSpeedButton.Text = "Rotation";
			rotationSpeedButton.Click += rotationSpeedButton_Click;
			label5.Location = new Point(10, 18);
			label5.Name = "label5";
			label5.Size = new Size(115, 19);
			label5.TabIndex = 20;
			label5.Text = "Particle Life Span:";
			particleLifeSpanUpDown.DecimalPlaces = 1;
			particleLifeSpanUpDown.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				65536
			});
			particleLifeSpanUpDown.Location = new Point(144, 18);
			particleLifeSpanUpDown.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				65536
			});
			particleLifeSpanUpDown.Name = "particleLifeSpanUpDown";
			particleLifeSpanUpDown.Size = new Size(77, 22);
			particleLifeSpanUpDown.TabIndex = 31;
			particleLifeSpanUpDown.Value = new decimal(new int[]
			{
				100,
				0,
				0,
				65536
			});
			particleLifeSpanUpDown.ValueChanged += particleLifeSpanUpDown_ValueChanged;
			emitLocallyBox.Location = new Point(278, 231);
			emitLocallyBox.Name = "emitLocallyBox";
			emitLocallyBox.Size = new Size(106, 27);
			emitLocallyBox.TabIndex = 27;
			emitLocallyBox.Text = "Emit Locally";
			emitLocallyBox.CheckedChanged += emitLocallyBox_CheckedChanged;
			groupBox1.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			groupBox1.Controls.Add(shaderLabel);
			groupBox1.Controls.Add(shaderPickButton);
			groupBox1.Controls.Add(dropDecalLabel);
			groupBox1.Controls.Add(dropDecalPickButton);
			groupBox1.Controls.Add(dropDecalClearButton);
			groupBox1.Controls.Add(initialZRotUpDown);
			groupBox1.Controls.Add(initialYRotUpDown);
			groupBox1.Controls.Add(label6);
			groupBox1.Controls.Add(initialXRotUpDown);
			groupBox1.Controls.Add(flattenMotionBox);
			groupBox1.Controls.Add(label3);
			groupBox1.Controls.Add(implodeBox);
			groupBox1.Controls.Add(textureLabel);
			groupBox1.Controls.Add(renderCheckBox);
			groupBox1.Controls.Add(loopingBox);
			groupBox1.Controls.Add(emitterSizeButton);
			groupBox1.Controls.Add(label4);
			groupBox1.Controls.Add(emitterTypeBox);
			groupBox1.Controls.Add(forceButton);
			groupBox1.Controls.Add(emissionSpeedButton);
			groupBox1.Controls.Add(emitterNameBox);
			groupBox1.Controls.Add(texturePickButton);
			groupBox1.Controls.Add(label2);
			groupBox1.Controls.Add(emitLocallyBox);
			groupBox1.Controls.Add(angleButton);
			groupBox1.Controls.Add(xOffsetButton);
			groupBox1.Controls.Add(yOffsetButton);
			groupBox1.Controls.Add(zOffsetButton);
			groupBox1.Controls.Add(zRotButton);
			groupBox1.Controls.Add(yRotButton);
			groupBox1.Controls.Add(xRotButton);
			groupBox1.Controls.Add(label7);
			groupBox1.Controls.Add(emitterLifeSpanUpDown);
			groupBox1.Controls.Add(FPSUpDown);
			groupBox1.Location = new Point(682, 120);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new Size(393, 406);
			groupBox1.TabIndex = 22;
			groupBox1.TabStop = false;
			groupBox1.Text = "Emitter Options";
			shaderLabel.Location = new Point(10, 134);
			shaderLabel.Name = "shaderLabel";
			shaderLabel.Size = new Size(364, 18);
			shaderLabel.TabIndex = 62;
			shaderLabel.Text = "[No Shader]";
			shaderPickButton.Location = new Point(10, 102);
			shaderPickButton.Name = "shaderPickButton";
			shaderPickButton.Size = new Size(96, 27);
			shaderPickButton.TabIndex = 61;
			shaderPickButton.Text = "Pick Shader";
			shaderPickButton.Click += shaderPickButton_Click;
			dropDecalLabel.Location = new Point(10, 151);
			dropDecalLabel.Name = "dropDecalLabel";
			dropDecalLabel.Size = new Size(364, 19);
			dropDecalLabel.TabIndex = 62;
			dropDecalLabel.Text = "[No Drop Decal]";
			dropDecalPickButton.Location = new Point(144, 102);
			dropDecalPickButton.Name = "dropDecalPickButton";
			dropDecalPickButton.Size = new Size(168, 27);
			dropDecalPickButton.TabIndex = 61;
			dropDecalPickButton.Text = "Pick Drop Decal";
			dropDecalPickButton.Click += dropDecalPickButton_Click;
			dropDecalClearButton.Location = new Point(324, 102);
			dropDecalClearButton.Name = "dropDecalClearButton";
			dropDecalClearButton.Size = new Size(48, 27);
			dropDecalClearButton.TabIndex = 61;
			dropDecalClearButton.Text = "Clear";
			dropDecalClearButton.Click += dropDecalClearButton_Click;
			initialZRotUpDown.Location = new Point(278, 378);
			initialZRotUpDown.Maximum = new decimal(new int[]
			{
				360,
				0,
				0,
				0
			});
			initialZRotUpDown.Name = "initialZRotUpDown";
			initialZRotUpDown.Size = new Size(58, 22);
			initialZRotUpDown.TabIndex = 60;
			initialZRotUpDown.ValueChanged += initialZRotUpDown_ValueChanged;
			initialYRotUpDown.Location = new Point(211, 378);
			initialYRotUpDown.Maximum = new decimal(new int[]
			{
				360,
				0,
				0,
				0
			});
			initialYRotUpDown.Name = "initialYRotUpDown";
			initialYRotUpDown.Size = new Size(58, 22);
			initialYRotUpDown.TabIndex = 58;
			initialYRotUpDown.ValueChanged += initialYRotUpDown_ValueChanged;
			label6.Location = new Point(38, 378);
			label6.Name = "label6";
			label6.Size = new Size(96, 19);
			label6.TabIndex = 55;
			label6.Text = "Initial Rotation:";
			initialXRotUpDown.Location = new Point(144, 378);
			initialXRotUpDown.Maximum = new decimal(new int[]
			{
				360,
				0,
				0,
				0
			});
			initialXRotUpDown.Name = "initialXRotUpDown";
			initialXRotUpDown.Size = new Size(58, 22);
			initialXRotUpDown.TabIndex = 56;
			initialXRotUpDown.ValueChanged += initialXRotUpDown_ValueChanged;
			flattenMotionBox.Enabled = false;
			flattenMotionBox.Location = new Point(144, 203);
			flattenMotionBox.Name = "flattenMotionBox";
			flattenMotionBox.Size = new Size(115, 28);
			flattenMotionBox.TabIndex = 54;
			flattenMotionBox.Text = "Flatten Motion";
			flattenMotionBox.CheckedChanged += flattenMotionBox_CheckedChanged;
			label3.Location = new Point(134, 55);
			label3.Name = "label3";
			label3.Size = new Size(135, 21);
			label3.TabIndex = 53;
			label3.Text = "Frames Per Second:";
			implodeBox.Location = new Point(19, 231);
			implodeBox.Name = "implodeBox";
			implodeBox.Size = new Size(87, 27);
			implodeBox.TabIndex = 50;
			implodeBox.Text = "Implode";
			implodeBox.CheckedChanged += implodeBox_CheckedChanged;
			textureLabel.Location = new Point(10, 78);
			textureLabel.Name = "textureLabel";
			textureLabel.Size = new Size(374, 19);
			textureLabel.TabIndex = 49;
			textureLabel.Text = "[No Texture]";
			renderCheckBox.Checked = true;
			renderCheckBox.CheckState = CheckState.Checked;
			renderCheckBox.Location = new Point(278, 203);
			renderCheckBox.Name = "renderCheckBox";
			renderCheckBox.Size = new Size(87, 28);
			renderCheckBox.TabIndex = 40;
			renderCheckBox.Text = "Render";
			renderCheckBox.CheckedChanged += renderCheckBox_CheckedChanged;
			loopingBox.Location = new Point(19, 203);
			loopingBox.Name = "loopingBox";
			loopingBox.Size = new Size(106, 25);
			loopingBox.TabIndex = 34;
			loopingBox.Text = "Looping";
			loopingBox.CheckedChanged += loopingBox_CheckedChanged;
			emitterSizeButton.Location = new Point(10, 268);
			emitterSizeButton.Name = "emitterSizeButton";
			emitterSizeButton.Size = new Size(105, 27);
			emitterSizeButton.TabIndex = 33;
			emitterSizeButton.Text = "Emitter Size";
			emitterSizeButton.Click += emitterSizeButton_Click;
			label4.Location = new Point(19, 175);
			label4.Name = "label4";
			label4.Size = new Size(39, 19);
			label4.TabIndex = 29;
			label4.Text = "Type:";
			emitterTypeBox.Items.AddRange(new object[]
			{
				"Sphere",
				"Plane",
				"Circle",
				"Line",
				"Shell",
				"Skeleton"
			});
			emitterTypeBox.Location = new Point(67, 175);
			emitterTypeBox.Name = "emitterTypeBox";
			emitterTypeBox.Size = new Size(96, 24);
			emitterTypeBox.TabIndex = 27;
			emitterTypeBox.Text = "Sphere";
			emitterTypeBox.SelectedIndexChanged += emitterTypeBox_SelectedIndexChanged;
			forceButton.Location = new Point(144, 231);
			forceButton.Name = "forceButton";
			forceButton.Size = new Size(106, 27);
			forceButton.TabIndex = 17;
			forceButton.Text = "Velocity";
			forceButton.Click += forceButton_Click;
			emissionSpeedButton.Location = new Point(278, 268);
			emissionSpeedButton.Name = "emissionSpeedButton";
			emissionSpeedButton.Size = new Size(106, 27);
			emissionSpeedButton.TabIndex = 16;
			emissionSpeedButton.Text = "Emit Rate";
			emissionSpeedButton.Click += emissionSpeedButton_Click;
			emitterNameBox.Location = new Point(67, 18);
			emitterNameBox.Name = "emitterNameBox";
			emitterNameBox.Size = new Size(307, 22);
			emitterNameBox.TabIndex = 10;
			emitterNameBox.TextChanged += emitterNameBox_TextChanged;
			texturePickButton.Location = new Point(10, 46);
			texturePickButton.Name = "texturePickButton";
			texturePickButton.Size = new Size(96, 28);
			texturePickButton.TabIndex = 8;
			texturePickButton.Text = "Pick Texture";
			texturePickButton.Click += texturePickButton_Click;
			label2.Location = new Point(10, 18);
			label2.Name = "label2";
			label2.Size = new Size(48, 28);
			label2.TabIndex = 12;
			label2.Text = "Name:";
			angleButton.Location = new Point(144, 268);
			angleButton.Name = "angleButton";
			angleButton.Size = new Size(106, 27);
			angleButton.TabIndex = 34;
			angleButton.Text = "Emit Angle";
			angleButton.Click += angleButton_Click;
			xOffsetButton.Location = new Point(10, 305);
			xOffsetButton.Name = "xOffsetButton";
			xOffsetButton.Size = new Size(105, 27);
			xOffsetButton.TabIndex = 19;
			xOffsetButton.Text = "X Offset";
			xOffsetButton.Click += xOffsetButton_Click;
			yOffsetButton.Location = new Point(144, 305);
			yOffsetButton.Name = "yOffsetButton";
			yOffsetButton.Size = new Size(106, 27);
			yOffsetButton.TabIndex = 20;
			yOffsetButton.Text = "Y Offset";
			yOffsetButton.Click += yOffsetButton_Click;
			zOffsetButton.Location = new Point(278, 305);
			zOffsetButton.Name = "zOffsetButton";
			zOffsetButton.Size = new Size(106, 27);
			zOffsetButton.TabIndex = 21;
			zOffsetButton.Text = "Z Offset";
			zOffsetButton.Click += zOffsetButton_Click;
			zRotButton.Enabled = false;
			zRotButton.Location = new Point(278, 342);
			zRotButton.Name = "zRotButton";
			zRotButton.Size = new Size(106, 27);
			zRotButton.TabIndex = 24;
			zRotButton.Text = "Z Rotation";
			zRotButton.Click += zRotButton_Click;
			yRotButton.Enabled = false;
			yRotButton.Location = new Point(144, 342);
			yRotButton.Name = "yRotButton";
			yRotButton.Size = new Size(106, 27);
			yRotButton.TabIndex = 23;
			yRotButton.Text = "Y Rotation";
			yRotButton.Click += yRotButton_Click;
			xRotButton.Enabled = false;
			xRotButton.Location = new Point(10, 342);
			xRotButton.Name = "xRotButton";
			xRotButton.Size = new Size(105, 27);
			xRotButton.TabIndex = 22;
			xRotButton.Text = "X Rotation";
			xRotButton.Click += xRotButton_Click;
			label7.Location = new Point(163, 175);
			label7.Name = "label7";
			label7.Size = new Size(115, 21);
			label7.TabIndex = 29;
			label7.Text = "Emitter Life Span:";
			emitterLifeSpanUpDown.DecimalPlaces = 1;
			emitterLifeSpanUpDown.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				65536
			});
			emitterLifeSpanUpDown.Location = new Point(298, 175);
			emitterLifeSpanUpDown.Minimum = new decimal(new int[]
			{
				1,
				0,
				0,
				65536
			});
			emitterLifeSpanUpDown.Name = "emitterLifeSpanUpDown";
			emitterLifeSpanUpDown.Size = new Size(76, 22);
			emitterLifeSpanUpDown.TabIndex = 30;
			emitterLifeSpanUpDown.Value = new decimal(new int[]
			{
				10,
				0,
				0,
				0
			});
			emitterLifeSpanUpDown.ValueChanged += emitterLifeSpanUpDown_ValueChanged;
			FPSUpDown.DecimalPlaces = 1;
			FPSUpDown.Increment = new decimal(new int[]
			{
				1,
				0,
				0,
				65536
			});
			FPSUpDown.Location = new Point(288, 48);
			FPSUpDown.Name = "FPSUpDown";
			FPSUpDown.Size = new Size(77, 22);
			FPSUpDown.TabIndex = 52;
			FPSUpDown.Value = new decimal(new int[]
			{
				100,
				0,
				0,
				65536
			});
			FPSUpDown.ValueChanged += FPSUpDown_ValueChanged;
			simFlightBox.Location = new Point(134, 18);
			simFlightBox.Name = "simFlightBox";
			simFlightBox.Size = new Size(125, 28);
			simFlightBox.TabIndex = 51;
			simFlightBox.Text = "Simulate Flight";
			simFlightBox.CheckedChanged += simFlightBox_CheckedChanged;
			debugLinesBox.Checked = true;
			debugLinesBox.CheckState = CheckState.Checked;
			debugLinesBox.Location = new Point(19, 18);
			debugLinesBox.Name = "debugLinesBox";
			debugLinesBox.Size = new Size(106, 26);
			debugLinesBox.TabIndex = 47;
			debugLinesBox.Text = "Debug Lines";
			debugLinesBox.CheckedChanged += debugLinesBox_CheckedChanged;
			renderBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			renderBox.BorderStyle = BorderStyle.FixedSingle;
			renderBox.Location = new Point(10, 20);
			renderBox.Name = "renderBox";
			renderBox.Size = new Size(660, 660);
			renderBox.TabIndex = 2;
			renderBox.TabStop = false;
			renderBox.Click += renderBox_Click;
			renderBox.MouseDown += renderBox_MouseDown;
			renderBox.MouseMove += renderBox_MouseMove;
			renderBox.MouseUp += renderBox_MouseUp;
			renderBox.MouseWheel += renderBox_MouseWheel;
			runSystemButton.Font = new Font("Sylfaen", 11.25f, (FontStyle.Bold | FontStyle.Italic), GraphicsUnit.Point, 0);
			runSystemButton.Location = new Point(269, 46);
			runSystemButton.Name = "runSystemButton";
			runSystemButton.Size = new Size(115, 46);
			runSystemButton.TabIndex = 4;
			runSystemButton.Text = "Run System";
			runSystemButton.Click += runSystemButton_Click;
			groupBox3.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			groupBox3.Controls.Add(cloneButton);
			groupBox3.Controls.Add(emitterList);
			groupBox3.Controls.Add(deleteEmittorButton);
			groupBox3.Controls.Add(createButton);
			groupBox3.Location = new Point(1085, 9);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new Size(249, 517);
			groupBox3.TabIndex = 27;
			groupBox3.TabStop = false;
			groupBox3.Text = "Effect Options";
			cloneButton.Enabled = false;
			cloneButton.Location = new Point(19, 480);
			cloneButton.Name = "cloneButton";
			cloneButton.Size = new Size(106, 28);
			cloneButton.TabIndex = 19;
			cloneButton.Text = "Clone";
			cloneButton.Click += cloneButton_Click;
			mainMenu1.MenuItems.AddRange(new MenuItem[]
			{
				optionsItem
			});
			optionsItem.Index = 0;
			optionsItem.MenuItems.AddRange(new MenuItem[]
			{
				insertEntityItem,
				removeEntityItem,
				backgroundColorItem,
				reloadResourcesItem,
				insertBackgroundImageItem
			});
			optionsItem.Text = "Options";
			insertEntityItem.Index = 0;
			insertEntityItem.Text = "Insert Entity";
			insertEntityItem.Click += insertEntityItem_Click;
			removeEntityItem.Index = 1;
			removeEntityItem.Text = "Remove Entity";
			removeEntityItem.Click += removeEntityItem_Click;
			backgroundColorItem.Index = 2;
			backgroundColorItem.Text = "Background Color";
			backgroundColorItem.Click += backgroundColorItem_Click;
			reloadResourcesItem.Index = 3;
			reloadResourcesItem.Text = "Reload Resources";
			reloadResourcesItem.Click += reloadResourcesItem_Click;
			insertBackgroundImageItem.Index = 4;
			insertBackgroundImageItem.Text = "Insert Background Image";
			insertBackgroundImageItem.Click += insertBackgroundImageItem_Click;
			renderTimer.Interval = 25;
			renderTimer.Tick += renderTimer_Tick;
			GlobalOptions.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			GlobalOptions.Controls.Add(resetCameraButton);
			GlobalOptions.Controls.Add(maxParticlesLabel);
			GlobalOptions.Controls.Add(label9);
			GlobalOptions.Controls.Add(numParticlesLabel);
			GlobalOptions.Controls.Add(label1);
			GlobalOptions.Controls.Add(pauseCheckBox);
			GlobalOptions.Controls.Add(debugLinesBox);
			GlobalOptions.Controls.Add(simFlightBox);
			GlobalOptions.Controls.Add(runSystemButton);
			GlobalOptions.Location = new Point(682, 9);
			GlobalOptions.Name = "GlobalOptions";
			GlobalOptions.Size = new Size(393, 102);
			GlobalOptions.TabIndex = 31;
			GlobalOptions.TabStop = false;
			GlobalOptions.Text = "Global Options";
			resetCameraButton.Font = new Font("Times New Roman", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			resetCameraButton.Location = new Point(163, 46);
			resetCameraButton.Name = "resetCameraButton";
			resetCameraButton.Size = new Size(87, 46);
			resetCameraButton.TabIndex = 60;
			resetCameraButton.Text = "Reset Camera";
			resetCameraButton.Click += resetCameraButton_Click;
			maxParticlesLabel.Location = new Point(96, 65);
			maxParticlesLabel.Name = "maxParticlesLabel";
			maxParticlesLabel.Size = new Size(58, 18);
			maxParticlesLabel.TabIndex = 59;
			maxParticlesLabel.Text = "0";
			label9.Location = new Point(10, 65);
			label9.Name = "label9";
			label9.Size = new Size(96, 27);
			label9.TabIndex = 58;
			label9.Text = "Max Particles:";
			numParticlesLabel.Location = new Point(96, 46);
			numParticlesLabel.Name = "numParticlesLabel";
			numParticlesLabel.Size = new Size(58, 19);
			numParticlesLabel.TabIndex = 57;
			numParticlesLabel.Text = "999999";
			label1.Location = new Point(10, 46);
			label1.Name = "label1";
			label1.Size = new Size(96, 28);
			label1.TabIndex = 55;
			label1.Text = "Num Particles:";
			pauseCheckBox.Location = new Point(269, 18);
			pauseCheckBox.Name = "pauseCheckBox";
			pauseCheckBox.Size = new Size(115, 28);
			pauseCheckBox.TabIndex = 54;
			pauseCheckBox.Text = "Pause";
			pauseCheckBox.CheckedChanged += pauseCheckBox_CheckedChanged;
			lightOptionsBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			lightOptionsBox.Controls.Add(lightImportantCheckbox);
			lightOptionsBox.Controls.Add(lightSimpleCheckBox);
			lightOptionsBox.Controls.Add(offDuringDayCheckbox);
			lightOptionsBox.Controls.Add(lightShadowsCheckBox);
			lightOptionsBox.Controls.Add(lightRadiusButton);
			lightOptionsBox.Controls.Add(lightColorButton);
			lightOptionsBox.Controls.Add(lightEnabledCheckBox);
			lightOptionsBox.Location = new Point(1085, 526);
			lightOptionsBox.Name = "lightOptionsBox";
			lightOptionsBox.Size = new Size(249, 157);
			lightOptionsBox.TabIndex = 32;
			lightOptionsBox.TabStop = false;
			lightOptionsBox.Text = "Light Options";
			lightImportantCheckbox.Enabled = false;
			lightImportantCheckbox.Location = new Point(19, 83);
			lightImportantCheckbox.Name = "lightImportantCheckbox";
			lightImportantCheckbox.Size = new Size(125, 19);
			lightImportantCheckbox.TabIndex = 33;
			lightImportantCheckbox.Text = "Important";
			lightImportantCheckbox.CheckedChanged += importantCheckbox_CheckedChanged;
			lightSimpleCheckBox.Location = new Point(144, 46);
			lightSimpleCheckBox.Name = "lightSimpleCheckBox";
			lightSimpleCheckBox.Size = new Size(96, 28);
			lightSimpleCheckBox.TabIndex = 32;
			lightSimpleCheckBox.Text = "Simple";
			lightSimpleCheckBox.CheckedChanged += lightSimpleCheckBox_CheckedChanged;
			offDuringDayCheckbox.Enabled = false;
			offDuringDayCheckbox.Location = new Point(19, 51);
			offDuringDayCheckbox.Name = "offDuringDayCheckbox";
			offDuringDayCheckbox.Size = new Size(125, 18);
			offDuringDayCheckbox.TabIndex = 31;
			offDuringDayCheckbox.Text = "Off During Day";
			offDuringDayCheckbox.CheckedChanged += offDuringDayCheckBox_CheckedChanged;
			lightShadowsCheckBox.Location = new Point(144, 18);
			lightShadowsCheckBox.Name = "lightShadowsCheckBox";
			lightShadowsCheckBox.Size = new Size(86, 19);
			lightShadowsCheckBox.TabIndex = 30;
			lightShadowsCheckBox.Text = "Shadows";
			lightShadowsCheckBox.CheckedChanged += lightShadowsCheckBox_CheckedChanged;
			lightRadiusButton.DialogResult = DialogResult.Ignore;
			lightRadiusButton.Enabled = false;
			lightRadiusButton.Location = new Point(134, 120);
			lightRadiusButton.Name = "lightRadiusButton";
			lightRadiusButton.Size = new Size(106, 28);
			lightRadiusButton.TabIndex = 29;
			lightRadiusButton.Text = "Radius";
			lightRadiusButton.Click += lightRadiusButton_Click;
			lightColorButton.DialogResult = DialogResult.Ignore;
			lightColorButton.Enabled = false;
			lightColorButton.Location = new Point(10, 120);
			lightColorButton.Name = "lightColorButton";
			lightColorButton.Size = new Size(105, 28);
			lightColorButton.TabIndex = 28;
			lightColorButton.Text = "Color";
			lightColorButton.Click += lightColorButton_Click;
			lightEnabledCheckBox.Location = new Point(19, 18);
			lightEnabledCheckBox.Name = "lightEnabledCheckBox";
			lightEnabledCheckBox.Size = new Size(96, 19);
			lightEnabledCheckBox.TabIndex = 0;
			lightEnabledCheckBox.Text = "Enabled";
			lightEnabledCheckBox.CheckedChanged += lightEnabledCheckBox_CheckedChanged;
			notifyIcon1.Text = "notifyIcon1";
			notifyIcon1.Visible = true;
			notifyIcon2.Text = "notifyIcon2";
			notifyIcon2.Visible = true;
			AutoScaleBaseSize = new Size(6, 15);
			ClientSize = new Size(1343, 691);
			ControlBox = false;
			Controls.Add(lightOptionsBox);
			Controls.Add(GlobalOptions);
			Controls.Add(groupBox3);
			Controls.Add(renderBox);
			Controls.Add(groupBox2);
			Controls.Add(groupBox1);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			MaximizeBox = false;
			Menu = mainMenu1;
			MinimizeBox = false;
			MinimumSize = new Size(1361, 0);
			Name = "EditorForm";
			Text = "Editor";
			ResizeBegin += OnResizeBegin;
			ResizeEnd += OnResizeEnd;
			Resize += OnResize;
			groupBox2.ResumeLayout(false);
			((ISupportInitialize)particleLifeSpanUpDown).EndInit();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			((ISupportInitialize)initialZRotUpDown).EndInit();
			((ISupportInitialize)initialYRotUpDown).EndInit();
			((ISupportInitialize)initialXRotUpDown).EndInit();
			((ISupportInitialize)emitterLifeSpanUpDown).EndInit();
			((ISupportInitialize)FPSUpDown).EndInit();
			((ISupportInitialize)renderBox).EndInit();
			groupBox3.ResumeLayout(false);
			GlobalOptions.ResumeLayout(false);
			lightOptionsBox.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Starts a drag: the right button rotates the camera, the left button pans it, and both
		/// flags can be set at once. Focusing renderBox lets it receive MouseWheel events, which
		/// WinForms sends to the focused control. Capturing the mouse keeps MouseMove and MouseUp
		/// arriving after the pointer leaves the box.
		/// </summary>
		private void renderBox_MouseDown(object sender, MouseEventArgs e)
		{
			renderBox.Focus();
			renderBox.Capture = true;
			if (e.Button == MouseButtons.Right)
			{
				rotatingCamera = true;
			}
			if (e.Button == MouseButtons.Left)
			{
				movingCamera = true;
			}
			// Seeding the last position here makes the first MouseMove delta measure from the
			// press point.
			oldMouseX = e.X;
			oldMouseY = e.Y;
		}

		/// <summary>
		/// Releases capture and clears only the flag for the released button.
		/// </summary>
		private void renderBox_MouseUp(object sender, MouseEventArgs e)
		{
			renderBox.Capture = false;
			if (e.Button == MouseButtons.Right)
			{
				rotatingCamera = false;
			}
			if (e.Button == MouseButtons.Left)
			{
				movingCamera = false;
			}
		}

		/// <summary>
		/// Turns pointer movement into camera steps using the change since the last event. For
		/// example, a move from (100, 50) to (110, 47) passes -3 to the vertical calls and 10 to
		/// the horizontal ones.
		/// </summary>
		private unsafe void renderBox_MouseMove(object sender, MouseEventArgs e)
		{
			if (rotatingCamera)
			{
				Native.RotateCameraVertical(backend, e.Y - oldMouseY);
				Native.RotateCameraHorizontal(backend, e.X - oldMouseX);
			}
			if (movingCamera)
			{
				Native.MoveCameraVertical(backend, e.Y - oldMouseY);
				Native.MoveCameraHorizontal(backend, e.X - oldMouseX);
			}
			// The position is stored on every move, even with no button held, so each delta covers
			// a single event's motion.
			oldMouseY = e.Y;
			oldMouseX = e.X;
		}

		/// <summary>
		/// Passes the raw wheel delta unchanged; WinForms reports one notch as 120 or -120.
		/// </summary>
		private unsafe void renderBox_MouseWheel(object sender, MouseEventArgs e)
		{
			Native.ZoomCamera(backend, e.Delta);
		}

		/// <summary>
		/// Hides the preview while the border is being dragged, so the native surface is resized
		/// only once, in OnResizeEnd.
		/// </summary>
		private void OnResizeBegin(object sender, EventArgs e)
		{
			renderBox.Visible = false;
		}

		/// <summary>
		/// Shows the preview again, then resizes the native graphics surface and after it the
		/// viewport to the box's new size. Nothing is resized when the engine handle is 0 or the
		/// engine lookup returns null. The viewport step is skipped while backend is null.
		/// </summary>
		private unsafe void OnResizeEnd(object sender, EventArgs e)
		{
			renderBox.Visible = true;
			var engineHandle = *Native.GraphicsEngineHandle;
			if (engineHandle != 0U)
			{
				var graphics = Native.GetGraphicsEngine(engineHandle);
				if (graphics != null)
				{
					Native.ResizeGraphics(graphics, (uint)renderBox.Width, (uint)renderBox.Height);
					if (backend != null)
					{
						Native.ResizeViewport(backend, renderBox.Width, renderBox.Height);
					}
				}
			}
		}

		/// <summary>
		/// Handles window-state changes such as maximize and restore, which do not raise
		/// ResizeBegin or ResizeEnd. Size changes that leave the state unchanged are ignored here
		/// and left to OnResizeEnd.
		/// </summary>
		private unsafe void OnResize(object sender, EventArgs e)
		{
			if (WindowState != lastWindowState)
			{
				// The surface is left as it is when the window is being minimized.
				if (WindowState != FormWindowState.Minimized)
				{
					var engineHandle = *Native.GraphicsEngineHandle;
					if (engineHandle != 0U)
					{
						var graphics = Native.GetGraphicsEngine(engineHandle);
						if (graphics != null)
						{
							Native.ResizeGraphics(graphics, (uint)renderBox.Width, (uint)renderBox.Height);
							if (backend != null)
							{
								Native.ResizeViewport(backend, renderBox.Width, renderBox.Height);
							}
						}
					}
				}
				// The state is recorded even on minimize, so restoring later counts as a change
				// and triggers the resize.
				lastWindowState = WindowState;
			}
		}

		/// <summary>
		/// Opens a curve window for the selected emitter's particle size. Every curve button
		/// follows the same steps. The new CurveForm is pushed onto the head of cFormList so later
		/// handlers can find it, and it is shown as a child of this form's MdiParent. Curves are
		/// attached with AddCurveData, and FinalizeLoad comes last. The emitter is looked up
		/// through selectedEmitterItem.Index, so a row must be selected first.
		/// </summary>
		private unsafe void particleSizeButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Particle Size Curve";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_SIZE));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The length of this curve follows particleLifeSpanUpDown.
		/// </summary>
		private unsafe void velocityStretchButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Velocity Stretch";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_VELOCITY_STRETCH));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The length of the friction curve follows the particle life span.
		/// </summary>
		private unsafe void frictionButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Particle Friction";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_FRICTION));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// Twirl speed can be negative, so SetNegativeGraph is called after the curve is added and
		/// before FinalizeLoad.
		/// </summary>
		private unsafe void twirlSpeedButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Twirl Speed Curve (Only works with locally emitted particles)";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_TWIRL_SPEED));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// Rotation speed is signed as well, so it gets the same negative-graph setup as twirl.
		/// </summary>
		private unsafe void rotationSpeedButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Rotation Speed Curve";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_ROTATION_SPEED));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// ActivateColorPicking is called before any curve is added. The four curves are added in
		/// the order red, blue, green, alpha, and this window keeps its default alpha handling,
		/// unlike the light color window.
		/// </summary>
		private unsafe void particleColorButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Particle Color/Alpha Curve";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			curveForm.ActivateColorPicking();
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_RED_COLOR));
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_BLUE_COLOR));
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_GREEN_COLOR));
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_ALPHA));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// When disable is true, this disables every control that edits the selected emitter or
		/// its light, and when disable is false it enables them.
		/// </summary>
		private void DisableButtons(bool disable)
		{
			// Create New, Run System, Reset Camera and the other global options are not in this
			// list, so they stay usable when no emitter is selected.
			lightShadowsCheckBox.Enabled = !disable;
			lightEnabledCheckBox.Enabled = !disable;
			offDuringDayCheckbox.Enabled = !disable;
			lightSimpleCheckBox.Enabled = !disable;
			lightColorButton.Enabled = !disable;
			lightRadiusButton.Enabled = !disable;
			lightImportantCheckbox.Enabled = !disable;
			frictionButton.Enabled = !disable;
			emitLocallyBox.Enabled = !disable;
			twirlSpeedButton.Enabled = !disable;
			velocityStretchButton.Enabled = !disable;
			emitterLifeSpanUpDown.Enabled = !disable;
			FPSUpDown.Enabled = !disable;
			motionOrientBox.Enabled = !disable;
			flattenMotionBox.Enabled = !disable;
			xRotButton.Enabled = !disable;
			yRotButton.Enabled = !disable;
			zRotButton.Enabled = !disable;
			texturePickButton.Enabled = !disable;
			emissionSpeedButton.Enabled = !disable;
			particleColorButton.Enabled = !disable;
			rotationSpeedButton.Enabled = !disable;
			emissionSpeedButton.Enabled = !disable;
			particleSizeButton.Enabled = !disable;
			deleteEmittorButton.Enabled = !disable;
			emitterNameBox.Enabled = !disable;
			forceButton.Enabled = !disable;
			gravityButton.Enabled = !disable;
			xOffsetButton.Enabled = !disable;
			yOffsetButton.Enabled = !disable;
			zOffsetButton.Enabled = !disable;
			emitterSizeButton.Enabled = !disable;
			emitterTypeBox.Enabled = !disable;
			cloneButton.Enabled = !disable;
			renderCheckBox.Enabled = !disable;
			angleButton.Enabled = !disable;
			particleLifeSpanUpDown.Enabled = !disable;
			loopingBox.Enabled = !disable;
			implodeBox.Enabled = !disable;
			randomOrientationBox.Enabled = !disable;
			orientVerticallyBox.Enabled = !disable;
			initialXRotUpDown.Enabled = !disable;
			initialYRotUpDown.Enabled = !disable;
			initialZRotUpDown.Enabled = !disable;
		}

		/// <summary>
		/// Gravity is signed, so its graph allows negative values; its length follows the particle
		/// life span.
		/// </summary>
		private unsafe void gravityButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Gravity Modifier";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_GRAVITY));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The force curve's length follows emitterLifeSpanUpDown, not the particle life span.
		/// </summary>
		private unsafe void forceButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Emission Force";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_FORCE_MAGNITUDE));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// Offsets are signed and run on the emitter's timeline, so their length follows the
		/// emitter life span.
		/// </summary>
		private unsafe void xOffsetButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "X Offset";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_X_OFFSET));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		private unsafe void yOffsetButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Y Offset";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Y_OFFSET));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		private unsafe void zOffsetButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Z Offset";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Z_OFFSET));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The emit rate curve runs on the emitter's timeline, and its length is set by
		/// emitterLifeSpanUpDown.
		/// </summary>
		private unsafe void emissionSpeedButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Emmision Rate";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMIT_RATE));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The rotation curves for X, Y and Z are signed and follow the emitter life span, as the
		/// offsets do.
		/// </summary>
		private unsafe void zRotButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Z Rotation";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Z_ROTATION));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		private unsafe void yRotButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Y Rotation";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Y_ROTATION));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		private unsafe void xRotButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "X Rotation";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_X_ROTATION));
			curveForm.SetNegativeGraph();
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The emission cone curve follows the emitter life span.
		/// </summary>
		private unsafe void angleButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Emmision Angle";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMIT_CONE));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// The emitter size curve is the first one that the emitter life span handler resizes.
		/// </summary>
		private unsafe void emitterSizeButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Emitter Size";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMITTER_SIZE));
			curveForm.FinalizeLoad();
		}

		/// <summary>
		/// Stores the combo's position as emitter int 0, so the item order Sphere, Plane, Circle,
		/// Line, Shell, Skeleton maps to 0 through 5. Reordering the items changes which number is
		/// stored.
		/// </summary>
		private unsafe void emitterTypeBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			Native.SetEmitterInt(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 0, emitterTypeBox.SelectedIndex);
		}

		/// <summary>
		/// Builds a new emitter from the selected one and appends it to both effectData and effect,
		/// which keeps their indices aligned with the new last row of emitterList.
		/// </summary>
		private unsafe void cloneButton_Click(object sender, EventArgs e)
		{
			GAME.EmitterData* emitter;
			// The same byte count is used for the allocation here and for the free in the catch
			// below.
			var memory = (GAME.EmitterData*)Native.@new(1572U);
			try
			{
				if (memory != null)
				{
					emitter = Native.ConstructEmitterData(memory, Native.GetEmitterData(effectData, selectedEmitterItem.Index));
				}
				else
				{
					emitter = null;
				}
			}
			catch
			{
				// If the constructor throws, the raw block is released before the exception
				// continues, so a failed construction leaves no allocation behind.
				Native.delete(memory, 1572U);
				throw;
			}
			Native.AddEmitterData(effectData, emitter);
			Native.AddEmitter(effect, emitter);
			// The new row is named after the source row; for example, cloning a row named Smoke
			// adds a row named New Smoke.
			emitterList.Items.Add("New " + selectedEmitterItem.Text);
			// The effect is restarted and then reloaded from effectData so the preview includes
			// the copied emitter.
			Native.RestartEffect(effect);
			Native.ReloadEffect(effect, effectData);
		}

		/// <summary>
		/// Follows the same steps as cloning but with a default-constructed emitter, and it ends at
		/// RestartEffect without calling ReloadEffect.
		/// </summary>
		private unsafe void createButton_Click(object sender, EventArgs e)
		{
			GAME.EmitterData* emitter;
			var memory = (GAME.EmitterData*)Native.@new(1572U);
			try
			{
				if (memory != null)
				{
					emitter = Native.ConstructEmitterData(memory);
				}
				else
				{
					emitter = null;
				}
			}
			catch
			{
				Native.delete(memory, 1572U);
				throw;
			}
			Native.AddEmitterData(effectData, emitter);
			Native.AddEmitter(effect, emitter);
			emitterList.Items.Add("New Emitter");
			Native.RestartEffect(effect);
		}

		private unsafe void runSystemButton_Click(object sender, EventArgs e)
		{
			// RunSystem runs first, and then ReloadEffect rebuilds the effect from the current
			// effectData.
			Native.RunSystem(backend);
			Native.ReloadEffect(effect, effectData);
		}

		/// <summary>
		/// Removes the selected emitter from the open curve windows, effectData, effect and
		/// emitterList. It then disables the emitter controls, even if nothing was selected.
		/// </summary>
		private unsafe void deleteEmittorButton_Click(object sender, EventArgs e)
		{
			if (selectedEmitterItem != null)
			{
				// The curve windows bound to this emitter are closed first, since its curves are
				// freed with it.
				var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
				// The next link is read after Close, so the walk continues past windows that were
				// just closed.
				for (var curveForm = cFormList; curveForm != null; curveForm = curveForm.next)
				{
					foreach (GAME.EmitterAttr attr in Enum.GetValues(typeof(GAME.EmitterAttr)))
					{
						if (curveForm.ShowsCurve(Native.GetCurve(emitter, attr)))
						{
							curveForm.Close();
						}
					}
				}
				// The same index is removed from all three stores to keep them aligned. RemoveAt
				// runs last because selectedEmitterItem.Index depends on the item still being in
				// the list.
				Native.RemoveEmitterData(effectData, selectedEmitterItem.Index);
				Native.RemoveEmitter(effect, selectedEmitterItem.Index);
				emitterList.Items.RemoveAt(selectedEmitterItem.Index);
			}
			DisableButtons(true);
		}

		/// <summary>
		/// Sets every emitter-timeline curve (size, force, rate, offsets, cone, light radius and
		/// colors, rotations) to the new life span; for example, 10.0 gives each a length of 10f.
		/// Every open curve window is then refreshed so it shows the change.
		/// </summary>
		private unsafe void emitterLifeSpanUpDown_ValueChanged(object sender, EventArgs e)
		{
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			var lifeSpan = (float)emitterLifeSpanUpDown.Value;
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMITTER_SIZE), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_FORCE_MAGNITUDE), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMIT_RATE), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_X_OFFSET), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Y_OFFSET), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Z_OFFSET), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMIT_CONE), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_RADIUS), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_RED_COLOR), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_GREEN_COLOR), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_BLUE_COLOR), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_X_ROTATION), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Y_ROTATION), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_Z_ROTATION), lifeSpan);
			for (var curveForm = cFormList; curveForm != null; curveForm = curveForm.next)
			{
				curveForm.Refresh();
			}
		}

		/// <summary>
		/// The decimal is truncated to an int, so 10.0 stores 10 and 12.7 stores 12, even though
		/// the box accepts one decimal place.
		/// </summary>
		private unsafe void FPSUpDown_ValueChanged(object sender, EventArgs e)
		{
			Native.SetEmitterInt(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 1, (int)FPSUpDown.Value);
		}

		/// <summary>
		/// Does the same as the emitter life span handler, but for the ten particle curves. The
		/// designer's 0.1 minimum keeps the length above zero.
		/// </summary>
		private unsafe void particleLifeSpanUpDown_ValueChanged(object sender, EventArgs e)
		{
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			var lifeSpan = (float)particleLifeSpanUpDown.Value;
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_SIZE), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_ROTATION_SPEED), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_TWIRL_SPEED), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_VELOCITY_STRETCH), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_GRAVITY), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_FRICTION), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_ALPHA), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_RED_COLOR), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_BLUE_COLOR), lifeSpan);
			Native.SetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_PARTICLE_GREEN_COLOR), lifeSpan);
			for (var curveForm = cFormList; curveForm != null; curveForm = curveForm.next)
			{
				curveForm.Refresh();
			}
			// After the curves are resized, the same value is also stored as emitter value 0 for
			// the selected index.
			Native.SetEmitterValue(effectData, selectedEmitterItem.Index, 0, (float)decimal.ToDouble(particleLifeSpanUpDown.Value));
		}

		/// <summary>
		/// Applies to every emitter, not only the selected one. The count is read again on each
		/// pass, and the guard skips the loop entirely when there are no emitters.
		/// </summary>
		private unsafe void debugLinesBox_CheckedChanged(object sender, EventArgs e)
		{
			var index = 0;
			if (0 < Native.GetEmitterCount(effectData))
			{
				do
				{
					Native.SetDebugLines(Native.GetEmitterData(effectData, index), debugLinesBox.Checked);
					index++;
				} while (index < Native.GetEmitterCount(effectData));
			}
		}

		private unsafe void renderCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetRenderEnabled(Native.GetEmitterData(effectData, selectedEmitterItem.Index), renderCheckBox.Checked);
		}

		private unsafe void loopingBox_CheckedChanged(object sender, EventArgs e)
		{
			// Looping is followed by ReloadEffect, while the flag checkboxes below write their
			// value and return.
			Native.SetEmitterLooping(effectData, selectedEmitterItem.Index, loopingBox.Checked);
			Native.ReloadEffect(effect, effectData);
		}

		private unsafe void implodeBox_CheckedChanged(object sender, EventArgs e)
		{
			// Implode is stored as option 3 through the effect-level setter, indexed by the
			// selected row.
			Native.SetEmitterOption(effectData, selectedEmitterItem.Index, 3, implodeBox.Checked);
		}

		/// <summary>
		/// Maps a color value to a new SolidBrush, and any value not listed falls through to cyan.
		/// Each call allocates a brush, which is IDisposable, so the caller owns it and must
		/// dispose of it.
		/// </summary>
		public static Brush GetBrush(GAME.PSColor color)
		{
			Brush result;
			switch (color)
			{
			case GAME.PSColor.PSCOLOR_WHITE:
				result = new SolidBrush(Color.White);
				break;
			case GAME.PSColor.PSCOLOR_BLACK:
				result = new SolidBrush(Color.Black);
				break;
			case GAME.PSColor.PSCOLOR_GREEN:
				result = new SolidBrush(Color.Green);
				break;
			case GAME.PSColor.PSCOLOR_BLUE:
				result = new SolidBrush(Color.Blue);
				break;
			case GAME.PSColor.PSCOLOR_GRAY:
				result = new SolidBrush(Color.Gray);
				break;
			case GAME.PSColor.PSCOLOR_RED:
				result = new SolidBrush(Color.Red);
				break;
			case GAME.PSColor.PSCOLOR_LIGHTGRAY:
				result = new SolidBrush(Color.LightGray);
				break;
			default:
				result = new SolidBrush(Color.Cyan);
				break;
			}
			return result;
		}

		private unsafe void emitLocallyBox_CheckedChanged(object sender, EventArgs e)
		{
			// Each flag checkbox writes its checked state into a numbered flag of the selected
			// emitter without reloading the effect. The numbers are 1 emit locally, 2 motion
			// orient, 4 random orientation, 5 flatten motion, 6 light enabled, 7 shadows, 8 off
			// during day, 10 orient vertically, 11 simple and 13 important.
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 1, emitLocallyBox.Checked);
		}

		private unsafe void motionOrientBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 2, motionOrientBox.Checked);
		}

		private unsafe void simFlightBox_CheckedChanged(object sender, EventArgs e)
		{
			// Simulated flight and pause act on the whole backend, so they do not need a selected
			// emitter.
			Native.SetSimulateFlight(backend, simFlightBox.Checked);
		}

		private unsafe void reloadResourcesItem_Click(object sender, EventArgs e)
		{
			// The engine is looked up from the shared handle on each click.
			Native.ReloadResources(Native.GetGraphicsEngine(*Native.GraphicsEngineHandle));
		}

		private unsafe void pauseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetPaused(backend, pauseCheckBox.Checked);
		}

		private unsafe void randomOrientationBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 4, randomOrientationBox.Checked);
		}

		private unsafe void flattenMotionBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 5, flattenMotionBox.Checked);
		}

		private unsafe void initialZRotUpDown_ValueChanged(object sender, EventArgs e)
		{
			// The initial rotation boxes store X, Y and Z as emitter floats 1, 2 and 3, which the
			// designer limits to 0 through 360. Each change reloads the effect so the preview uses
			// the new value.
			Native.SetEmitterFloat(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 3, (float)initialZRotUpDown.Value);
			Native.ReloadEffect(effect, effectData);
		}

		private unsafe void initialYRotUpDown_ValueChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFloat(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 2, (float)initialYRotUpDown.Value);
			Native.ReloadEffect(effect, effectData);
		}

		private unsafe void initialXRotUpDown_ValueChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFloat(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 1, (float)initialXRotUpDown.Value);
			Native.ReloadEffect(effect, effectData);
		}

		private unsafe void dropDecalClearButton_Click(object sender, EventArgs e)
		{
			// Clears the decal in the backend and restores the label text that the designer sets.
			Native.ClearDropDecal(backend);
			dropDecalLabel.Text = "[No Drop Decal]";
		}

		private unsafe void lightColorButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Light Color";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			// Light color has no alpha, so alpha is switched off before color picking is
			// activated. The three curves are added as red, green, blue, and their length follows
			// the emitter life span.
			curveForm.SetHasAlpha(false);
			curveForm.ActivateColorPicking();
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_RED_COLOR));
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_GREEN_COLOR));
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_BLUE_COLOR));
			curveForm.FinalizeLoad();
		}

		private unsafe void lightRadiusButton_Click(object sender, EventArgs e)
		{
			var curveForm = new CurveForm();
			curveForm.next = cFormList;
			cFormList = curveForm;
			curveForm.Text = "Light Radius";
			curveForm.MdiParent = MdiParent;
			curveForm.Show();
			curveForm.Visible = true;
			curveForm.Enabled = true;
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			// The light radius curve is also resized by the emitter life span handler.
			curveForm.AddCurveData(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_LIGHT_RADIUS));
			curveForm.FinalizeLoad();
		}

		private unsafe void lightEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 6, lightEnabledCheckBox.Checked);
		}

		private unsafe void lightShadowsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 7, lightShadowsCheckBox.Checked);
		}

		private void renderBox_Click(object sender, EventArgs e)
		{
		}

		private unsafe void removeEntityItem_Click(object sender, EventArgs e)
		{
			Native.RemoveEntity(backend);
		}

		private unsafe void offDuringDayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 8, offDuringDayCheckbox.Checked);
		}

		private unsafe void resetCameraButton_Click(object sender, EventArgs e)
		{
			Native.ResetCamera(backend);
		}

		private unsafe void orientVerticallyBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 10, orientVerticallyBox.Checked);
		}

		private unsafe void lightSimpleCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 11, lightSimpleCheckBox.Checked);
		}

		private unsafe void importantCheckbox_CheckedChanged(object sender, EventArgs e)
		{
			Native.SetEmitterFlag(Native.GetEmitterData(effectData, selectedEmitterItem.Index), 13, lightImportantCheckbox.Checked);
		}

		/// <summary>
		/// ReleaseResources runs only on the disposing path. Placing base.Dispose(true) in the
		/// finally block makes the base cleanup run even if ReleaseResources throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private unsafe HINSTANCE__* gameModule;

		private CheckBox lightImportantCheckbox;

		private unsafe GAME.HwndWindow* renderWindow;

		private Button particleColorButton;

		private Button rotationSpeedButton;

		private Button particleSizeButton;

		private Label label2;

		private Button texturePickButton;

		private PictureBox renderBox;

		private Button runSystemButton;

		private Button createButton;

		private ListView emitterList;

		private TextBox emitterNameBox;

		private Button emissionSpeedButton;

		private Timer renderTimer;

		private Button deleteEmittorButton;

		private IContainer components;

		/// <summary>
		/// The native effect description. Its emitter order matches the emitters of effect and the
		/// rows of emitterList, which is what makes a single index valid for all three.
		/// </summary>
		private unsafe GAME.EffectData* effectData;

		/// <summary>
		/// The running effect built from effectData. Edits reach it through RestartEffect and
		/// ReloadEffect.
		/// </summary>
		private unsafe GAME.Effect* effect;

		/// <summary>
		/// The preview backend used for camera, pause and flight calls. The resize handlers skip
		/// the viewport step while it is null.
		/// </summary>
		private unsafe PSBackend* backend;

		private unsafe GAME.FileSystem* fileSystem;

		/// <summary>
		/// The list row whose Index picks the emitter that every per-emitter handler reads or
		/// writes.
		/// </summary>
		private ListViewItem selectedEmitterItem;

		/// <summary>
		/// The pointer position from the last mouse event, used to compute drag deltas.
		/// </summary>
		private int oldMouseX;

		private int oldMouseY;

		private Button gravityButton;

		private Button forceButton;

		private Button xOffsetButton;

		private Button yOffsetButton;

		private Button zOffsetButton;

		private GroupBox groupBox1;

		private GroupBox groupBox2;

		private SaveFileDialog saveFileDialog1;

		/// <summary>
		/// The window state seen by the last OnResize, used to detect maximize and restore.
		/// </summary>
		private FormWindowState lastWindowState;

		private SaveFileDialog saveEffectDialog;

		private GroupBox groupBox3;

		private ComboBox emitterTypeBox;

		private Label label4;

		/// <summary>
		/// The file system that Save writes through.
		/// </summary>
		private unsafe GAME.FileSystem* sourceFileSystem;

		private unsafe GAME.FileSystem* databaseFileSystem;

		private Button angleButton;

		private Button emitterSizeButton;

		private Label label5;

		private CheckBox loopingBox;

		/// <summary>
		/// The native string holding the current save path. Save reads its length and storage
		/// directly from memory.
		/// </summary>
		private unsafe std.NativeString* currentFile;

		/// <summary>
		/// The head of a singly linked list of curve windows, chained through CurveForm.next with
		/// the newest first.
		/// </summary>
		private CurveForm cFormList;

		private string sourceDirectory;

		private CheckBox renderCheckBox;

		private CheckBox debugLinesBox;

		private Button cloneButton;

		private Label textureLabel;

		private CheckBox emitLocallyBox;

		private Button twirlSpeedButton;

		private MainMenu mainMenu1;

		private MenuItem optionsItem;

		private MenuItem insertEntityItem;

		private MenuItem backgroundColorItem;

		private Button velocityStretchButton;

		private EventHandler ev;

		private Label label7;

		private CheckBox motionOrientBox;

		private CheckBox simFlightBox;

		private Button xRotButton;

		private Button yRotButton;

		private Button zRotButton;

		private ColorDialog backgroundColorDialog;

		private NumericUpDown emitterLifeSpanUpDown;

		private NumericUpDown particleLifeSpanUpDown;

		private GroupBox GlobalOptions;

		private CheckBox implodeBox;

		private MenuItem reloadResourcesItem;

		private CheckBox pauseCheckBox;

		private CheckBox randomOrientationBox;

		private Label label3;

		private NumericUpDown FPSUpDown;

		private CheckBox flattenMotionBox;

		private Button frictionButton;

		private Label label6;

		private NumericUpDown initialXRotUpDown;

		private NumericUpDown initialYRotUpDown;

		private NumericUpDown initialZRotUpDown;

		private GroupBox lightOptionsBox;

		private CheckBox lightEnabledCheckBox;

		private Button lightColorButton;

		private Button lightRadiusButton;

		private CheckBox lightShadowsCheckBox;

		private Button shaderPickButton;

		private Label shaderLabel;

		private Label label1;

		private Button dropDecalPickButton;

		private Button dropDecalClearButton;

		private Label dropDecalLabel;

		private Label numParticlesLabel;

		private MenuItem removeEntityItem;

		private CheckBox offDuringDayCheckbox;

		private Label label9;

		private Label maxParticlesLabel;

		/// <summary>
		/// Set while the right button drags to rotate the camera.
		/// </summary>
		private bool rotatingCamera;

		private Button resetCameraButton;

		private CheckBox orientVerticallyBox;

		private NotifyIcon notifyIcon1;

		private CheckBox lightSimpleCheckBox;

		private MenuItem insertBackgroundImageItem;

		private NotifyIcon notifyIcon2;

		/// <summary>
		/// Set while the left button drags to pan the camera.
		/// </summary>
		private bool movingCamera;
	}
}
